/*
 * Holds one project's configuration as public fields; the constructor creates the collections and
 * sets DefaultName from StringTable. A private primary value is paired with a secondary value that
 * SetPrimaryValue regenerates on every call: an 8-character random string when
 * AccessHelper.IsEmpty rejects the new value, and empty otherwise. Because XmlSerializer sets
 * PrimaryValue through that setter, loading a plan also regenerates the secondary value.
 * SetSecondaryValue overwrites it directly.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

#region Project configuration

public sealed class ProjectConfig
{
    public string DefaultName = string.Empty;
    public string Alias = string.Empty;
    public string Prefix = string.Empty;
    public bool IsSelected = false;
    public string Location = string.Empty;
    public string Label = string.Empty;
    public string Author = string.Empty;
    public string Region = string.Empty;
    public bool IsReady = false;
    public string Identifier = string.Empty;
    public string Hostname = string.Empty;
    public bool IsEnabled = false;
    public string Comment = string.Empty;
    public int RetryCount = 0;
    public int TimeoutSeconds = 0;
    public long LastModifiedTicks = 0;

    private string primaryValue = string.Empty;
    private string secondaryValue = string.Empty;

    public int Priority = 0;

    public string Summary = string.Empty;
    public string Detail = string.Empty;

    public FilterOptions Filters;
    public TagList Tags;
    public PathList Paths;
    public NameList Names;
    public List<string> Keywords;
    public List<ComponentInfo> Components;

    public ProjectConfig()
    {
        DefaultName = StringTable.Get(-1177854320);

        Keywords = new List<string>();
        Filters = new FilterOptions();
        Tags = new TagList();
        Paths = new PathList();
        Names = new NameList();
        Components = new List<ComponentInfo>();

        IsReady = false;
    }

    public string GetPrimaryValue()
    {
        return primaryValue;
    }

    public void SetPrimaryValue(string value)
    {
        //If the value has changed, change the salt too
        string newValue = value;
        // The secondary value is replaced even when the new value equals the old one.
        if (AccessHelper.IsEmpty(newValue))
        {
            secondaryValue = string.Empty;
        }
        else
        {
            secondaryValue = AccessHelper.CreateRandomString(8);
        }
        primaryValue = newValue;
    }

    // For the plan file: XmlSerializer sets the value through SetPrimaryValue.
    public string PrimaryValue
    {
        get { return GetPrimaryValue(); }
        set { SetPrimaryValue(value); }
    }

    public string GetSecondaryValue()
    {
        return secondaryValue;
    }

    public void SetSecondaryValue(string value)
    {
        secondaryValue = value;
    }

    /// <summary>
    /// Searches the lower-cased Location for a fixed marker and returns the text that starts 6
    /// characters after it. The result is empty when Location is empty, the marker is missing or at
    /// index 0, or nothing follows. Example: with the marker at index 4 in a 15-character location,
    /// Substring(10) returns the last 5 characters.
    /// </summary>
    public string GetSuffixAfterMarker()
    {
        //Returns the part of the location that follows the marker
        string suffix = string.Empty;
        if (!string.IsNullOrEmpty(Location))
        {
            int index = Location.ToLower().IndexOf(StringTable.Get(-1177854330));
            if (index > 0 && index + 6 < Location.Length)
            {
                suffix = Location.Substring(index + 6);
            }
        }
        return suffix;
    }
}

#endregion
