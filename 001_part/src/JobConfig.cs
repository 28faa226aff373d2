using System;
using System.Collections.Generic;

#region Job configuration

/// <summary>
/// One site of the migration plan: its name (Description), content folder (Label), pool
/// (Token), plain bindings (Steps) and secure ones (Fallbacks), child applications
/// (Attachments) and the settings the site steps apply.
/// </summary>
public sealed class JobConfig
{
    public string Description = string.Empty;
    public string Label = string.Empty;
    public string Token = string.Empty;
    public string Location = string.Empty;
    public string Address = string.Empty;
    public string Reference = string.Empty;
    public string Endpoint = string.Empty;
    public string Target = string.Empty;
    public string Title = string.Empty;
    public string Comment = string.Empty;
    public string Owner = string.Empty;
    public string Source = string.Empty;
    public string Summary = string.Empty;

    public bool IsActive = false;
    public bool IsBusy = false;
    public bool IsCompressed = false;
    public bool IsDirty = false;
    public bool IsHidden = false;
    public bool IsLocked = false;
    public bool IsPaused = false;
    public bool IsReady = false;
    public bool IsVerbose = false;

    public int Columns = 0;
    public int Depth = 0;
    public int Level = 0;
    public int Priority = 0;
    public int Retries = 0;
    public int Revision = 0;
    public int Rows = 0;
    public int Timeout = 0;
    public int Version = 0;
    public long ByteCount = 0;
    public long MaxBytes = 0;
    public long StartTicks = 0;

    private string name = string.Empty;
    private string label = string.Empty;

    public List<HostPortEntry> Steps;
    public List<HostPortEntry> Fallbacks;
    public List<ProjectConfig> Attachments;
    public List<string> Tags;
    public FilterOptions Options;
    public PathList Backoff;
    public TagList Clock;
    public NameList Diagnostics;

    public JobConfig()
    {
        Steps = new List<HostPortEntry>();
        Fallbacks = new List<HostPortEntry>();
        Attachments = new List<ProjectConfig>();
        Tags = new List<string>();
        Options = new FilterOptions();
        Backoff = new PathList();
        Clock = new TagList();
        Diagnostics = new NameList();
    }

    /// <summary>
    /// The anonymous user of the site.
    /// </summary>
    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// The anonymous user's password.
    /// </summary>
    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    // For the plan file.
    public string AnonymousUser
    {
        get { return GetName(); }
        set { name = value; }
    }

    public string AnonymousPassword
    {
        get { return GetLabel(); }
        set { SetLabel(value); }
    }

    /// <summary>
    /// The plain bindings as one text for the log.
    /// </summary>
    public string JoinSteps()
    {
        return string.Join(StringTable.Get(-1177854049), Steps.ConvertAll<string>(entry => entry.ToString()).ToArray());
    }
}

#endregion
