using System.Globalization;

/// <summary>
/// The program's own strings are hidden: each number stands for one string. No string is kept
/// here; the placeholder for a number is its decimal text, so equal numbers give equal strings.
/// </summary>
public static class StringTable
{
    public static string Get(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }

    public static string afe(int id)
    {
        return Get(id);
    }
}
