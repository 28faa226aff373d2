/*
 * Data types for settings and snapshots, plus IisDetector, which inspects the local IIS setup.
 * Most classes only hold data, and their constructors create empty lists so that callers can add
 * items without null checks; SiteSnapshot gathers them into one object graph. IisDetector reads
 * major and minor version values from a registry key and the OS version from Environment. Its
 * LoadSites then lists sites either through ServerManager, for major version 7 and up, or through
 * the directory-service metabase, for 6 and below. HostPortEntry parses and formats
 * colon-separated host, port and target text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using Microsoft.Web.Administration;
using Ionic.Zip;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices;
using System.Security.Principal;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;

#region Classes

/// <summary>
/// Holds sessions under a group name and id; the list starts empty, while GroupName and GroupId
/// stay null until set.
/// </summary>
public sealed class SiteGroup
{
    public string GroupName;
    public string GroupId;
    public List<SessionKey> Sessions;

    public SiteGroup()
    {
        Sessions = new List<SessionKey>();
    }
}

public sealed class ComponentInfo
{
    #region Variables

    public string Title;
    public AttributeKind Kind = AttributeKind.none;
    public string Description;

    #endregion

    #region Constructor

    public ComponentInfo()
    {
        Title = string.Empty;
        Kind = AttributeKind.none;
        Description = string.Empty;
    }

    #endregion
}

public sealed class SessionKey
{
    #region Variables

    public string UserName;
    public string Domain;
    public string Token;

    #endregion

    #region Constructor

    public SessionKey()
    {
        // Each new instance draws its own 8-character token from AccessHelper.CreateRandomString;
        // UserName and Domain stay null until set.
        Token = AccessHelper.CreateRandomString(8);
    }

    #endregion
}

public sealed class ModuleGroup
{
    #region Variables

    public string ModuleName;
    public List<ModuleItem> Modules;

    #endregion

    #region Constructor

    public ModuleGroup()
    {
        Modules = new List<ModuleItem>();
    }

    #endregion
}

public sealed class IisDetector
{
    #region Variables

    /// <summary>
    /// Optional; when it is null, Log discards every message.
    /// </summary>
    private DailyFileLogger logger;

    /// <summary>
    /// Both stay 0 when the registry key is missing. Since 0 &lt;= 6, LoadSites then takes the
    /// metabase branch.
    /// </summary>
    public int MajorVersion;
    public int MinorVersion;
    public bool Is64BitOs;
    public bool IsModernWindows;
    public List<SiteEntry> Sites;

    #endregion

    #region Constructor

    public IisDetector(DailyFileLogger log = null)
    {
        logger = log;
        IsModernWindows = false;
        Sites = new List<SiteEntry>();

        // Opened read-only. A missing value yields the default 0, but a stored value that isn't an
        // int makes the cast throw out of the constructor.
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(StringTable.Get(-1177858032), false))
        {
            if (key != null)
            {
                MajorVersion = (int)key.GetValue(StringTable.Get(-1177853967), 0);
                MinorVersion = (int)key.GetValue(StringTable.Get(-1177853980), 0);
            }
        }

        //Detect the processor architecture
        Is64BitOs = Environment.Is64BitOperatingSystem;

        //Detect the operating system version and service pack level
        string servicePack;
        int major, servicePackLevel, minor;
        servicePack = Environment.OSVersion.ServicePack;
        major = Environment.OSVersion.Version.Major;
        // Only major version 6 and above is examined; below that IsModernWindows stays false.
        // Minor 1 or more gives true, and minor 0 needs service pack level 1 or more. Example: 6.0
        // with a service pack string that parses to 2 gives true, while 6.0 with an empty string
        // parses nothing, keeps level 0 and gives false.
        if (major >= 6)
        {
            minor = Environment.OSVersion.Version.Minor;
            servicePackLevel = 0;
            // A fixed string is removed before parsing. If what remains isn't a plain integer,
            // TryParse sets the level to 0.
            Int32.TryParse(servicePack.Replace(StringTable.Get(-1177853993), string.Empty), out servicePackLevel);
            if (minor >= 1)
            {
                IsModernWindows = true;
            }
            else
            {
                IsModernWindows = servicePackLevel >= 1;
            }
        }

        // Must run last because both branches of LoadSites depend on MajorVersion, which is read
        // above.
        LoadSites();
    }

    #endregion

    #region Get IIS sites and folders

    void Log(string message)
    {
        if (logger != null)
        {
            logger.Log(message, StringTable.Get(-1177856493));
        }
    }

    /// <summary>
    /// Adds to Sites from one of two sources chosen by MajorVersion. Each branch has its own
    /// try/catch, so a failure is logged and keeps the entries added before it.
    /// </summary>
    void LoadSites()
    {
        Microsoft.Web.Administration.Site site;
        string siteName, protocols;
        Microsoft.Web.Administration.BindingCollection bindings;
        Microsoft.Web.Administration.Binding binding;
        SiteEntry entry;
        DirectoryEntry root, child;
        string siteId, comment;
        PropertyValueCollection property;
        SiteEntry legacyEntry;

        try
        {
            if (MajorVersion >= 7)
            {
                //IIS managed by server manager
                using (ServerManager smInternet = new ServerManager())
                {
                    foreach (Microsoft.Web.Administration.Site currentSite in smInternet.Sites)
                    {
                        site = currentSite;
                        siteName = string.Empty;
                        protocols = string.Empty;
                        bindings = site.Bindings;
                        // siteName is only assigned, never appended, so a site with several
                        // matching bindings is still added once. Every protocol, matching or not,
                        // is collected for the log line with a separator after each.
                        foreach (Microsoft.Web.Administration.Binding currentBinding in ((Microsoft.Web.Administration.ConfigurationElementCollectionBase<Microsoft.Web.Administration.Binding>)bindings))
                        {
                            binding = currentBinding;
                            if (binding.Protocol.ToLower() == StringTable.Get(-1177854021))
                            {
                                siteName = site.Name;
                            }
                            protocols += binding.Protocol + StringTable.Get(-1177854027);
                        }
                        // A site with no matching binding is logged but not added to Sites.
                        if (siteName != string.Empty)
                        {
                            entry = new SiteEntry();
                            entry.SiteName = siteName;
                            entry.SiteId = site.Id.ToString();
                            entry.Version = IisVersion.v7;
                            Sites.Add(entry);
                        }
                        Log(StringTable.Get(-1177854035) + site.Name + StringTable.Get(-1177854049) + site.Id.ToString() + StringTable.Get(-1177854049) + protocols);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log(StringTable.Get(-1177854057) + ex.ToString());
        }

        try
        {
            if (MajorVersion <= 6)
            {
                //IIS managed by metabase
                root = new DirectoryEntry(StringTable.Get(-1177854092) + Environment.MachineName + StringTable.Get(-1177854111));
                // Only children of the matching schema class become entries, and each one is
                // tagged v6.
                foreach (DirectoryEntry current in root.Children)
                {
                    if (current.SchemaClassName == StringTable.Get(-1177854127))
                    {
                        child = current;
                        siteId = child.Name;
                        // The id is the text after the last separator. If the separator is absent,
                        // LastIndexOf gives -1 and Substring(0) keeps the whole name.
                        siteId = siteId.Substring(siteId.LastIndexOf(StringTable.Get(-1177854140)) + 1);
                        comment = string.Empty;
                        property = child.Properties[StringTable.Get(-1177854148)];
                        // A missing or empty property gets a fixed fallback name so the entry is
                        // still listed.
                        if (property == null || property.Value == null)
                        {
                            comment = StringTable.Get(-1177856458);
                        }
                        else
                        {
                            comment = property.Value.ToString();
                        }
                        legacyEntry = new SiteEntry();
                        legacyEntry.SiteName = comment;
                        legacyEntry.SiteId = siteId;
                        legacyEntry.Version = IisVersion.v6;
                        Sites.Add(legacyEntry);
                    }
                    // Every child is disposed after inspection, whether it was listed or not.
                    current.Dispose();
                }
                root.Dispose();
            }
        }
        catch (Exception ex)
        {
            // Exceptions whose text contains a fixed substring are dropped without logging; all
            // other exceptions are logged in full.
            if (!(ex.ToString().Contains(StringTable.Get(-1177854176))))
            {
                Log(StringTable.Get(-1177854191) + ex.ToString());
            }
        }
    }

    #endregion

    #region toString

    public override string ToString()
    {
        // Fills one format string with the version pair, a bitness text chosen by Is64BitOs and a
        // text chosen by IsModernWindows.
        return string.Format(StringTable.Get(-1177854210), MajorVersion, MinorVersion, Is64BitOs ? StringTable.Get(-1177854254) : StringTable.Get(-1177854247), StringTable.Get(-1177854261) + (IsModernWindows ? StringTable.Get(-1177854288) : StringTable.Get(-1177854265)));
    }

    #endregion
}

public sealed class AccountInfo
{
    #region Variables

    public string Name;
    public string Address;

    #endregion

    #region Constructor

    public AccountInfo()
    {
        Name = Address = string.Empty;
    }

    #endregion
}

/// <summary>
/// Describes one site. Version defaults to v6, and LoadSites sets v7 for entries that come from
/// ServerManager.
/// </summary>
public sealed class SiteEntry
{
    #region Variables

    public string SiteName = string.Empty;
    public string SiteId = string.Empty;
    public IisVersion Version = IisVersion.v6;

    #endregion

    #region Constructor

    public SiteEntry()
    {
    }

    #endregion
}

public sealed class ModuleItem
{
    public bool IsEnabled;
    public string Path;
    public string Arguments;

    public ModuleItem()
    {
    }
}

public sealed class ProjectSettings
{
    public List<ComponentInfo> Components;
    public List<HostPortEntry> HostEntries;
    public List<Document> Extras;
    public FilterOptions Filters;
    public string ProjectTitle = string.Empty;
    public string Author = string.Empty;
    public string RootPath = string.Empty;
    public string ProjectDescription = string.Empty;

    public bool IsLoaded;

    public string Comment = string.Empty;

    public string Revision = string.Empty;

    public string Tag = string.Empty;

    /// <summary>
    /// Creates all lists and Filters up front, so a new instance holds empty collections rather
    /// than nulls; IsLoaded starts false.
    /// </summary>
    public ProjectSettings()
    {
        Components = new List<ComponentInfo>();
        HostEntries = new List<HostPortEntry>();
        Extras = new List<Document>();
        Filters = new FilterOptions();

        IsLoaded = false;
    }
}

public sealed class NameList
{
    public List<string> Names;

    public NameList()
    {
        Names = new List<string>();
    }
}

public sealed class ComponentSet
{
    public List<ComponentInfo> Components;

    public ComponentSet()
    {
        Components = new List<ComponentInfo>();
    }
}

public sealed class TagList
{
    public List<string> Tags;

    public TagList()
    {
        Tags = new List<string>();
    }
}

public sealed class PathList
{
    public List<string> Paths;

    public PathList()
    {
        Paths = new List<string>();
    }
}

public sealed class SiteSnapshot
{
    public List<JobConfig> WebApps;
    public List<Document> Items;
    public List<Timeline> Groups;
    public List<SiteGroup> ServerGroups;
    public List<ModuleGroup> ModuleGroups;
    public List<AccountInfo> Accounts;
    public List<ProjectSettings> Projects;
    public ComponentSet ComponentLists;

    /// <summary>
    /// Each collection starts empty. ComponentLists is a ComponentSet wrapper with its own list,
    /// separate from the Components lists held in each ProjectSettings.
    /// </summary>
    public SiteSnapshot()
    {
        WebApps = new List<JobConfig>();
        Items = new List<Document>();
        Groups = new List<Timeline>();
        ServerGroups = new List<SiteGroup>();
        ModuleGroups = new List<ModuleGroup>();
        Accounts = new List<AccountInfo>();
        Projects = new List<ProjectSettings>();

        ComponentLists = new ComponentSet();
    }
}

public sealed class Setting
{
    public ResultStatus Kind = ResultStatus.WindowsServices;
    public string Key = string.Empty;
    public object Value = null;
    public Type ValueType = null;
    public string Note = string.Empty;

    public Setting(ResultStatus kind = ResultStatus.WindowsServices, string key = "", object value = null, string note = "")
    {
        Kind = kind;
        Key = key;
        Value = value;
        Note = note;

        // ValueType records the runtime type of the value given here. It stays null for a null
        // value and is not updated if Value is reassigned later.
        if (value != null)
        {
            ValueType = Value.GetType();
        }
    }
}

public sealed class FilterOptions
{
    #region Variables

    public bool IsEnabled;

    public List<string> IncludePatterns;
    public List<string> ExcludePatterns;
    public List<string> AllowedNames;
    public List<string> BlockedNames;

    #endregion

    #region Constructor

    public FilterOptions()
    {
        IncludePatterns = new List<string>();
        ExcludePatterns = new List<string>();
        AllowedNames = new List<string>();
        BlockedNames = new List<string>();

        // Filtering starts enabled, with all four pattern and name lists empty.
        IsEnabled = true;
    }

    #endregion
}

public sealed class HostPortEntry
{
    #region Variables

    public string Host;

    public string Port;

    public string Target;

    #endregion

    #region Constructor

    // For the plan file: XmlSerializer sets the fields.
    public HostPortEntry()
    {
        Host = Port = Target = string.Empty;
    }

    /// <summary>
    /// text must not be null. It is trimmed and split on colons.
    /// </summary>
    public HostPortEntry(string text)
    {
        Host = Port = Target = string.Empty;
        string[] parts;

        string trimmed = text.Trim();
        parts = trimmed.Split(':');
        // Set first so the short form still has a value. For example, "web01" gives Target "web01"
        // with Host and Port empty.
        Target = parts[0];
        // With three or more parts, parts 0, 1 and 2 become Host, Port and Target, and any further
        // parts are dropped. For example, "a:80:b" gives Host "a", Port "80" and Target "b", while
        // "a::b" gets the fixed default port.
        if (parts.Length >= 3)
        {
            if (parts[1] != null)
            {
                if (parts[1] != string.Empty)
                {
                    Port = parts[1];
                }
                else
                {
                    Port = StringTable.Get(-1177854294);
                }
            }

            Host = parts[0];
            Target = parts[2];
        }
    }

    #endregion

    #region ToString

    public override string ToString()
    {
        // Joins the fields with the same StringTable separator that LoadSites puts between
        // protocols, so an entry parsed with an empty port prints its default port instead.
        return Host + StringTable.Get(-1177854027) + Port + StringTable.Get(-1177854027) + Target;
    }

    #endregion
}

#endregion
