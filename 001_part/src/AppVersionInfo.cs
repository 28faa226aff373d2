/*
 * Reads the product name and version from the version resource of the executing assembly's file,
 * and derives from them, together with the machine name, a host key string.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;
using Microsoft.Web.Administration;
using Ionic.Zip;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices;
using System.Security.Principal;
using System.Xml.Serialization;
using System.Xml.XPath;

public sealed class AppVersionInfo
{
    #region Variables

    string productVersion = string.Empty;
    string productName = string.Empty;

    #endregion

    #region Constructor

    public AppVersionInfo()
    {
        //Get the product version number
        Assembly assembly = Assembly.GetExecutingAssembly();
        // The version info comes from the resource of the file at assembly.Location, not from
        // assembly attributes, so that path must name a file on disk.
        FileVersionInfo info = FileVersionInfo.GetVersionInfo(assembly.Location);
        productVersion = info.ProductVersion;
        productName = info.ProductName;
    }

    #endregion

    #region Host key

    /// <summary>
    /// A key of this host and product: the hash of the machine name, product name and version.
    /// </summary>
    public string GetHostKey()
    {
        using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
        {
            // The three parts are joined with a pipe and hashed as UTF-8. The 32-byte digest
            // becomes 64 uppercase hex characters once BitConverter's dashes are removed. A change
            // in any part gives a different key.
            byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(System.Environment.MachineName + "|" + productName + "|" + productVersion));
            return System.BitConverter.ToString(hash).Replace("-", string.Empty);
        }
    }

    #endregion
}
