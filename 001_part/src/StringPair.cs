/*
 * Holds a pair of strings, Left and Right, both starting empty.
 */
using Microsoft.Web.Administration;
using Microsoft.Win32;
using System.DirectoryServices;
using System.Security.Principal;

public sealed class StringPair
{
    public string Left = string.Empty;
    public string Right = string.Empty;

    public StringPair()
    {
    }
}
