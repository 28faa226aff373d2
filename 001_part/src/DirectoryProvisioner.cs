/*
 * Sets up and configures entries in a directory service tree through System.DirectoryServices, and
 * creates local machine users and groups through AccountManagement. CreateSite checks the content
 * folder and looks for an existing site by description through FindSite. It then either creates a
 * new numbered site entry with a root child or reuses the existing one, and writes the job's
 * properties in both cases. BindCertificate, ApplySiteSettings and CreateChildApplication then
 * work on the DirectoryEntry that CreateSite or FindSite returns in its Value. Each operation
 * reports through a Setting whose Kind records the outcome, and most of them catch exceptions, log
 * them to the daily log and return them as Error results.
 */
using IISOle;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Holds one logger, one machine-scoped principal context, and the service path and credentials set
/// by the constructor. Nothing here assigns them again after construction, so one instance can
/// serve any number of calls against the same server.
/// </summary>
public sealed class DirectoryProvisioner
{
  /// <summary>
  /// Daily log used by WriteLog, which skips logging when this is null.
  /// </summary>
  private DailyFileLogger logger;
  private string serverName = string.Empty;
  private string servicePath = string.Empty;
  private string userName = string.Empty;
  private string password = string.Empty;
  /// <summary>
  /// Machine-scoped context shared by CreateUser and CreateGroup, so accounts are created on the
  /// local machine whatever server name was passed to the constructor.
  /// </summary>
  private PrincipalContext principalContext;

  /// <summary>
  /// With an empty user name, GetRootEntry opens the path without explicit credentials. The
  /// password is used only together with a non-empty user name.
  /// </summary>
  public DirectoryProvisioner(string server = "localhost", string user = "", string pass = "")
  {
    this.logger = new DailyFileLogger(StringTable.Get(-1177852604), string.Empty);
    this.principalContext = new PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Machine);
    this.serverName = server;
    // The service path is a string-table prefix, then the server name, then a string-table suffix.
    // GetRootEntry opens exactly this path; with the default server it is prefix + "localhost" +
    // suffix.
    this.servicePath = StringTable.Get(-1177854092) + this.serverName + StringTable.Get(-1177852611);
    this.userName = user;
    this.password = pass;
  }

  /// <summary>
  /// Write to log.
  /// </summary>
  private void WriteLog(string message)
  {
    if (this.logger == null)
      return;
    this.logger.Log(message, StringTable.Get(-1177856493));
  }

  /// <summary>
  /// Open the root directory service entry.
  /// </summary>
  private DirectoryEntry GetRootEntry()
  {
    // Returns null when the DirectoryEntry constructor throws. Callers check for null and then
    // return their initial result instead of failing: NotFound in FindSite, Pending in CreateSite.
    DirectoryEntry directoryEntry = null;
    try
    {
      directoryEntry = this.userName == string.Empty ? new DirectoryEntry(this.servicePath) : new DirectoryEntry(this.servicePath, this.userName, this.password);
    }
    catch (Exception ex)
    {
      this.WriteLog(StringTable.Get(-1177852630) + this.servicePath + StringTable.Get(-1177852652) + ex);
    }
    return directoryEntry;
  }

  /// <summary>
  /// Walks the root's direct children and keeps only those whose schema class matches the site
  /// class name from the string table. For each, it compares a description property with
  /// config.Description, ignoring case. The first match sets Kind to Found, puts that child entry
  /// in Value and its path in Key. With no root or no match the result stays NotFound. CreateSite
  /// uses this to decide between reusing a site and creating one.
  /// </summary>
  public Setting FindSite(JobConfig config)
  {
    Setting result = new Setting(ResultStatus.NotFound, string.Empty, null, string.Empty);
    result.Note = StringTable.Get(-1177852657);
    result.Key = StringTable.Get(-1177852673);
    DirectoryEntry root = this.GetRootEntry();
    if (root != null)
    {
      foreach (DirectoryEntry child in root.Children)
      {
        if (child.SchemaClassName == StringTable.Get(-1177852689))
        {
          object obj = child.Properties[StringTable.Get(-1177854148)].Value;
          // A child without the description property gives null here and is skipped rather than
          // compared.
          if (obj != null && obj.ToString().Equals(config.Description, StringComparison.OrdinalIgnoreCase))
          {
            result.Kind = ResultStatus.Found;
            result.Value = (object) child;
            result.Key = StringTable.Get(-1177852718) + child.Path;
            break;
          }
        }
      }
      root.Dispose();
    }
    return result;
  }

  /// <summary>
  /// Returns InvalidPath without touching the directory when config.Label is empty or not an
  /// existing folder on this machine. An existing site with the same description gives Skipped
  /// unless overwrite is true. With no existing site, a new one gets the next free numeric ID and a
  /// root child entry. In both the new and reused cases the job's properties are then written and
  /// committed, and Kind becomes Created. If the root entry cannot be opened, the result keeps its
  /// initial Pending status.
  /// </summary>
  public Setting CreateSite(JobConfig config, bool overwrite)
  {
    Setting result = new Setting(ResultStatus.Pending, string.Empty, null, string.Empty);
    result.Note = StringTable.Get(-1177858551);
    result.Key = StringTable.Get(-1177856458);
    result.Value = null;
    string statusContent = string.Empty;
    int num = 0;
    if (string.IsNullOrEmpty(config.Label) || !Directory.Exists(config.Label))
    {
      statusContent = config.Description + StringTable.Get(-1177858556) + config.Label;
      this.WriteLog(statusContent);
      result.Kind = ResultStatus.InvalidPath;
      result.Key = statusContent;
      return result;
    }
    DirectoryEntry root = this.GetRootEntry();
    DirectoryEntry directoryEntry = null;
    DirectoryEntry rootDirectory = null;
    if (root != null)
    {
      try
      {
        // FindSite opens its own root entry, so this lookup does not depend on the root held here.
        Setting existing = this.FindSite(config);
        if (existing.Kind == ResultStatus.Found)
          directoryEntry = (DirectoryEntry) existing.Value;
        // When overwrite is true, an existing site skips the creation block below and goes
        // straight to the property updates, and rootDirectory stays null.
        if (directoryEntry != null && !overwrite)
        {
          result.Kind = ResultStatus.Skipped;
          result.Key = StringTable.Get(-1177858578);
          return result;
        }
        if (directoryEntry == null)
        {
          // GetNextSiteId returns one more than the highest numeric site name, so the result is
          // positive unless that name is int.MaxValue. In that case the sum wraps to a negative
          // value and the else branch reports Error. A non-numeric site name throws instead and
          // lands in the catch below.
          num = this.GetNextSiteId(root);
          if (num > 0)
          {
            // The array is sized by counting entries whose text is non-empty, and the loop below
            // writes only those entries.
            object[] results = new object[config.Steps.Count<HostPortEntry>(entry => !string.IsNullOrEmpty(entry.ToString()))];
            int index = 0;
            foreach (HostPortEntry entry in config.Steps)
              if (!string.IsNullOrEmpty(entry.ToString()))
                results[index++] = entry.ToString();
            // The child is named by the numeric ID, so a new site with ID 4 appears as child "4"
            // of the root.
            directoryEntry = root.Children.Add(num.ToString(), StringTable.Get(-1177852689));
            directoryEntry.Properties[StringTable.Get(-1177854148)].Value = (object) config.Description;
            directoryEntry.Properties[StringTable.Get(-1177852739)].Value = (object) results;
            // Two settings are applied through Invoke, each with a name and value pair. The first
            // value is 1 when config.Endpoint equals the string-table value and 0 otherwise; the
            // second is always 1.
            directoryEntry.Invoke(StringTable.Get(-1177856334), new object[2]
            {
              (object) StringTable.Get(-1177855966),
              (object) (config.Endpoint == StringTable.Get(-1177854302) ? 1 : 0)
            });
            directoryEntry.Invoke(StringTable.Get(-1177856334), new object[2]
            {
              (object) StringTable.Get(-1177852766),
              (object) 1
            });
            // The site's own properties are committed here, before the child entry is added below
            // it. That child gets its own commit at the end of its block.
            directoryEntry.CommitChanges();
            statusContent = StringTable.Get(-1177852781) + num + StringTable.Get(-1177856521);
            string itValue = config.Token;
            if (string.IsNullOrEmpty(itValue))
              itValue = StringTable.Get(-1177858877);
            rootDirectory = directoryEntry.Children.Add(StringTable.Get(-1177852823), StringTable.Get(-1177858904));
            // Label, Reference and Address are trimmed before they are stored.
            rootDirectory.Properties[StringTable.Get(-1177852828)].Value = (object) config.Label.Trim();
            rootDirectory.Properties[StringTable.Get(-1177852833)].Value = (object) config.Reference.Trim();
            rootDirectory.Properties[StringTable.Get(-1177852864)][0] = (object) 2;
            rootDirectory.Properties[StringTable.Get(-1177852878)].Value = (object) config.Address.Trim();
            // This value puts the new site ID between two string-table parts, so site 4 gives
            // prefix + "4" + suffix.
            rootDirectory.Properties[StringTable.Get(-1177852213)][0] = (object) (StringTable.Get(-1177852904) + num + StringTable.Get(-1177852919));
            rootDirectory.Properties[StringTable.Get(-1177852923)][0] = (object) itValue;
            rootDirectory.CommitChanges();
            statusContent += StringTable.Get(-1177852939);
          }
          else
          {
            result.Kind = ResultStatus.Error;
            result.Key = StringTable.Get(-1177852981);
            return result;
          }
        }
        // Reached both for a site created in this call and for an existing one when overwrite is
        // true. Properties set without a condition are always overwritten. The guarded ones are
        // written only when positive or non-empty, so a zero or empty value in config leaves any
        // stored value in place.
        if (directoryEntry != null)
        {
          directoryEntry.Properties[StringTable.Get(-1177853031)].Value = (object) config.MaxBytes;
          // A MaxBytes of 0 also sets a second flag property to true; any other value leaves that
          // flag as it was.
          if (config.MaxBytes == 0L)
            directoryEntry.Properties[StringTable.Get(-1177853042)][0] = (object) true;
          directoryEntry.Properties[StringTable.Get(-1177853067)].Value = (object) config.Rows;
          directoryEntry.Properties[StringTable.Get(-1177853081)].Value = (object) config.Revision;
          directoryEntry.Properties[StringTable.Get(-1177853097)].Value = (object) config.Depth;
          directoryEntry.Properties[StringTable.Get(-1177853124)].Value = (object) config.IsCompressed;
          directoryEntry.Properties[StringTable.Get(-1177854923)].Value = (object) config.Level;
          directoryEntry.Properties[StringTable.Get(-1177855204)].Value = (object) config.Priority;
          if (!string.IsNullOrEmpty(config.Title))
            directoryEntry.Properties[StringTable.Get(-1177854984)].Value = (object) config.Title;
          if (config.ByteCount > 0L)
            directoryEntry.Properties[StringTable.Get(-1177860434)].Value = (object) config.ByteCount;
          if (config.Columns > 0)
            directoryEntry.Properties[StringTable.Get(-1177860579)].Value = (object) config.Columns;
          if (config.Retries > 0)
            directoryEntry.Properties[StringTable.Get(-1177860273)].Value = (object) config.Retries;
          if (config.StartTicks > 0L)
            directoryEntry.Properties[StringTable.Get(-1177853142)].Value = (object) config.StartTicks;
          directoryEntry.Properties[StringTable.Get(-1177853155)].Value = (object) config.IsLocked;
          if (config.Timeout > 0)
            directoryEntry.Properties[StringTable.Get(-1177853192)].Value = (object) config.Timeout;
          directoryEntry.Properties[StringTable.Get(-1177853216)].Value = (object) config.IsDirty;
          directoryEntry.Properties[StringTable.Get(-1177853227)].Value = (object) config.IsVerbose;
          if (config.Version > 0)
            directoryEntry.Properties[StringTable.Get(-1177853264)].Value = (object) config.Version;
          if (!string.IsNullOrEmpty(config.Comment))
            directoryEntry.Properties[StringTable.Get(-1177853273)].Value = (object) config.Comment;
          // Both name-derived values are written together, and only when GetName returns non-empty
          // text.
          if (!string.IsNullOrEmpty(config.GetName()))
          {
            directoryEntry.Properties[StringTable.Get(-1177861231)].Value = (object) config.GetName();
            directoryEntry.Properties[StringTable.Get(-1177853297)].Value = (object) config.GetLabel();
          }
          if (!string.IsNullOrEmpty(config.Source))
            directoryEntry.Properties[StringTable.Get(-1177853321)].Value = (object) config.Source;
          directoryEntry.CommitChanges();
          // rootDirectory is set only when the site was created in this call, so Owner is written
          // only for new sites.
          if (rootDirectory != null)
          {
            if (!string.IsNullOrEmpty(config.Owner))
              rootDirectory.Properties[StringTable.Get(-1177853351)].Value = (object) config.Owner;
            rootDirectory.CommitChanges();
          }
          statusContent += StringTable.Get(-1177853364);
        }
        // Kind is Created for a reused site as well. Value carries the site entry for later calls
        // such as BindCertificate and ApplySiteSettings.
        result.Kind = ResultStatus.Created;
        result.Key = statusContent;
        result.Value = (object) directoryEntry;
      }
      catch (Exception ex)
      {
        // Any exception in the block, including one from GetNextSiteId or a property write, ends
        // here: the message goes in Key and the exception itself in Value.
        result.Kind = ResultStatus.Error;
        result.Key = ex.Message;
        result.Value = (object) ex;
        this.WriteLog(string.Format(StringTable.Get(-1177858763), (object) config.Description, (object) ex.ToString()));
      }
      finally
      {
        // The finally also runs on the early Skipped and Error returns, so the root entry is
        // disposed on every path that opened it.
        root.Dispose();
      }
    }
    return result;
  }

  /// <summary>
  /// Returns NotChanged without doing anything when site is null or config.Fallbacks is empty.
  /// Otherwise it writes the trimmed non-empty fallback entries as a multi-valued property. It then
  /// searches the local machine's personal certificate store for a certificate whose friendly name
  /// equals config.Description, ignoring case. On a match, the certificate's hash bytes are written
  /// to another property as formatted strings. Kind becomes Success whether or not a certificate
  /// matched.
  /// </summary>
  public Setting BindCertificate(JobConfig config, DirectoryEntry site)
  {
    Setting result = new Setting(ResultStatus.NotChanged, string.Empty, null, string.Empty);
    result.Note = StringTable.Get(-1177853400);
    result.Key = StringTable.Get(-1177856458);
    result.Value = null;
    try
    {
      if (site != null && config.Fallbacks.Count > 0)
      {
        string str = string.Empty;
        int index = 0;
        // The array is sized by the same non-empty count, after Trim, that the loop below uses, so
        // the index stays in range and no slot is left empty.
        object[] results = new object[config.Fallbacks.Count<HostPortEntry>(entry => !string.IsNullOrEmpty(entry.ToString().Trim()))];
        foreach (HostPortEntry entry in config.Fallbacks)
        {
          string s = entry.ToString().Trim();
          if (!string.IsNullOrEmpty(s))
          {
            results[index] = (object) s;
            // str builds a joined summary with a separator after every entry. It is used only in
            // the result text.
            str = str + s + StringTable.Get(-1177854049);
            ++index;
          }
        }
        site.Properties[StringTable.Get(-1177853415)].Value = (object) results;
        site.CommitChanges();
        // Cuts the final character off the joined summary. With no non-empty entries it stays
        // empty and is left alone.
        if (str.Length > 0)
          str = str.Substring(0, str.Length - 1);
        // The store is opened read-only; only its name and the matching certificate's hash are
        // read from it.
        X509Store x509Store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
        x509Store.Open(OpenFlags.ReadOnly);
        string empty = string.Empty;
        byte[] numArray = null;
        object[] objArray = null;
        string str1 = string.Empty;
        // The first matching certificate ends the search. The variable named empty receives the
        // store name only on a match, so it also serves as the found flag tested further down.
        foreach (X509Certificate2 certificate in x509Store.Certificates)
        {
          if (certificate.FriendlyName.Equals(config.Description, StringComparison.OrdinalIgnoreCase))
          {
            empty = x509Store.Name;
            // GetCertHash returns the certificate's SHA-1 thumbprint as 20 bytes.
            // GetCertHashString returns the same value as hex text, which is used in the log.
            numArray = certificate.GetCertHash();
            str1 = certificate.GetCertHashString();
            break;
          }
        }
        if (numArray != null)
        {
          int index1 = 0;
          string str2 = string.Empty;
          objArray = new object[numArray.Length];
          // Each byte is formatted with the string-table format into its own array slot, so 20
          // hash bytes give a 20-element array. The same strings, joined with a separator, go to
          // the log.
          foreach (byte num in numArray)
          {
            string str3 = num.ToString(StringTable.Get(-1177853426));
            str2 = str2 + str3 + StringTable.Get(-1177853433);
            objArray[index1] = (object) str3;
            ++index1;
          }
          string str4 = str2.Trim();
          this.WriteLog(string.Format(StringTable.Get(-1177853441), (object) config.Description, (object) str1, (object) str4));
        }
        // Runs only when a certificate matched. One property receives a fixed string-table value,
        // and the other is cleared before the hash array is added, so no earlier value is kept.
        if (empty != string.Empty)
        {
          site.Properties[StringTable.Get(-1177853480)].Value = (object) StringTable.Get(-1177853493);
          PropertyValueCollection properties = site.Properties[StringTable.Get(-1177853500)];
          properties.Clear();
          properties.Add((object) objArray);
          site.CommitChanges();
          str += StringTable.Get(-1177853514);
        }
        result.Key = StringTable.Get(-1177853539) + str;
        result.Kind = ResultStatus.Success;
      }
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177853568), (object) config.Description, (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// Add missing MIME maps.
  /// </summary>
  private Setting ApplyMimeMaps(JobConfig config, ProjectConfig project, DirectoryEntry target)
  {
    Setting result = new Setting(ResultStatus.NotChanged, string.Empty, null, string.Empty);
    result.Note = StringTable.Get(-1177853607);
    result.Key = StringTable.Get(-1177856458);
    result.Value = null;
    int num = 0;
    // The job-level list is the default. A non-null project replaces it with the project's own
    // list and changes the note, so the same method serves both sites and child applications.
    List<string> ff = config.Backoff.Paths;
    if (project != null)
    {
      ff = project.Paths.Paths;
      result.Note = StringTable.Get(-1177853623);
    }
    // A null target returns NotChanged, with the list and note already chosen and nothing written.
    if (target == null)
      return result;
    try
    {
      // An empty list also leaves the result NotChanged and skips the commit.
      if (ff.Count > 0)
      {
        PropertyValueCollection properties = target.Properties[StringTable.Get(-1177853639)];
        foreach (string str in ff)
        {
          // Each entry is an extension and a MIME type separated by a comma. Entries with fewer
          // than two parts are skipped, and parts after the second are ignored. For example, "
          // .json , application/json " gives extension ".json" and type "application/json".
          string[] strArray = str.Split(',');
          if (strArray.Length >= 2)
          {
            bool flag = false;
            // Each map object is created through COM from a class ID in the string table and cast
            // to the MimeMap interface.
            MimeMap instance = (MimeMap) Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.Get(-1177853641))));
            instance.Extension = strArray[0].Trim();
            instance.MimeType = strArray[1].Trim();
            // A map counts as present only when both extension and type match an existing entry,
            // ignoring case. The same extension with a different type is added as a further entry.
            for (int index = 0; index < properties.Count; ++index)
            {
              MimeMap mimeMap = properties[index] as MimeMap;
              if (instance.Extension.Equals(mimeMap.Extension, StringComparison.OrdinalIgnoreCase) && instance.MimeType.Equals(mimeMap.MimeType, StringComparison.OrdinalIgnoreCase))
              {
                flag = true;
                break;
              }
            }
            if (!flag)
            {
              properties.Add((object) instance);
              // num counts only the maps added and ends the Key text, so running again with the
              // same list reports 0.
              ++num;
            }
          }
        }
        // Commits even when nothing was added.
        target.CommitChanges();
        result.Kind = ResultStatus.Success;
        result.Key = StringTable.Get(-1177853694) + num;
      }
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177853697), (object) config.Description, (object) (project != null ? project.Alias : string.Empty), (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// Writes the allowed and blocked name lists and the include and exclude patterns from
  /// config.Options, or from project.Filters when a project is given, onto the target. The current
  /// value is read with Invoke and its properties are set by reflection. The object is then written
  /// back with the same two-argument Invoke method that CreateSite uses, and committed. A null
  /// target, or all four lists empty, returns NotChanged with no change.
  /// </summary>
  private Setting ApplyAccessRestrictions(JobConfig config, ProjectConfig project, DirectoryEntry target)
  {
    Setting result = new Setting(ResultStatus.NotChanged, string.Empty, null, string.Empty);
    result.Note = StringTable.Get(-1177853742);
    result.Key = StringTable.Get(-1177856458);
    result.Value = null;
    FilterOptions filters = config.Options;
    if (project != null)
    {
      filters = project.Filters;
      result.Note = StringTable.Get(-1177853767);
    }
    if (target == null)
      return result;
    try
    {
      if (filters.AllowedNames.Count > 0 || filters.BlockedNames.Count > 0 || filters.IncludePatterns.Count > 0 || filters.ExcludePatterns.Count > 0)
      {
        string str = string.Empty;
        object security = target.Invoke(StringTable.Get(-1177853792), new object[1]
        {
          (object) StringTable.Get(-1177853798)
        });
        Type type = security.GetType();
        // The enabled flag is set every time this block runs, even when only one list is
        // non-empty.
        type.InvokeMember(StringTable.Get(-1177853813), BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty, (Binder) null, security, new object[1]
        {
          (object) filters.IsEnabled
        });
        if (filters.AllowedNames.Count > 0)
        {
          // Lists are converted to object arrays for the late-bound setter. Each non-empty list
          // replaces its property; an empty list leaves that property as it was.
          object[] objArray = Array.ConvertAll<string, object>(filters.AllowedNames.ToArray(), (Converter<string, object>) (name => (object) name));
          type.InvokeMember(StringTable.Get(-1177853840), BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty, (Binder) null, security, new object[1]
          {
            (object) objArray
          });
          // Each list written adds a label, its count and a separator to the summary. For example,
          // two allowed names add label + "2" + separator.
          str = str + StringTable.Get(-1177853855) + filters.AllowedNames.Count + StringTable.Get(-1177854049);
        }
        if (filters.BlockedNames.Count > 0)
        {
          object[] objArray = Array.ConvertAll<string, object>(filters.BlockedNames.ToArray(), (Converter<string, object>) (name => (object) name));
          type.InvokeMember(StringTable.Get(-1177853868), BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty, (Binder) null, security, new object[1]
          {
            (object) objArray
          });
          str = str + StringTable.Get(-1177853882) + filters.BlockedNames.Count + StringTable.Get(-1177854049);
        }
        if (filters.IncludePatterns.Count > 0)
        {
          object[] objArray = Array.ConvertAll<string, object>(filters.IncludePatterns.ToArray(), (Converter<string, object>) (pattern => (object) pattern));
          type.InvokeMember(StringTable.Get(-1177853910), BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty, (Binder) null, security, new object[1]
          {
            (object) objArray
          });
          str = str + StringTable.Get(-1177853913) + filters.IncludePatterns.Count + StringTable.Get(-1177854049);
        }
        if (filters.ExcludePatterns.Count > 0)
        {
          object[] objArray = Array.ConvertAll<string, object>(filters.ExcludePatterns.ToArray(), (Converter<string, object>) (pattern => (object) pattern));
          type.InvokeMember(StringTable.Get(-1177853930), BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty, (Binder) null, security, new object[1]
          {
            (object) objArray
          });
          str = str + StringTable.Get(-1177853948) + filters.ExcludePatterns.Count + StringTable.Get(-1177854049);
        }
        // The modified object is written back under the same property name it was read from, then
        // committed.
        target.Invoke(StringTable.Get(-1177856334), new object[2]
        {
          (object) StringTable.Get(-1177853798),
          security
        });
        target.CommitChanges();
        result.Kind = ResultStatus.Success;
        // The final character of the summary is dropped. The outer check ensures at least one list
        // was written, so str is non-empty here.
        result.Key = StringTable.Get(-1177849868) + (str.Length > 0 ? str.Substring(0, str.Length - 1) : StringTable.Get(-1177849881));
      }
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177849902), (object) config.Description, (object) (project != null ? project.Alias : string.Empty), (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// Adds each name from config.Diagnostics.Names, or from project.Names.Names when a project is
  /// given, to a multi-valued property. A name is added only if no entry with the same text exists,
  /// ignoring case. Key reports how many were added, so a repeat run gives 0. A null target or
  /// empty list returns NotChanged.
  /// </summary>
  private Setting ApplyNameList(JobConfig config, ProjectConfig project, DirectoryEntry target)
  {
    Setting result = new Setting(ResultStatus.NotChanged, string.Empty, null, string.Empty);
    result.Note = StringTable.Get(-1177849940);
    result.Key = StringTable.Get(-1177856458);
    result.Value = null;
    List<string> fc = config.Diagnostics.Names;
    if (project != null)
    {
      fc = project.Names.Names;
      result.Note = StringTable.Get(-1177849965);
    }
    if (target == null)
      return result;
    try
    {
      if (fc.Count > 0)
      {
        int num = 0;
        PropertyValueCollection properties = target.Properties[StringTable.Get(-1177849990)];
        foreach (string str in fc)
        {
          bool flag = false;
          for (int index = 0; index < properties.Count; ++index)
          {
            // The whole stored value is compared, so "Index.htm" and "index.htm" count as the same
            // entry.
            if (properties[index].ToString().Equals(str, StringComparison.OrdinalIgnoreCase))
            {
              flag = true;
              break;
            }
          }
          if (!flag)
          {
            // Names added here are in the collection for later passes of the loop, so a name
            // repeated within the list is added only once.
            properties.Add((object) str);
            ++num;
          }
        }
        target.CommitChanges();
        result.Kind = ResultStatus.Success;
        result.Key = StringTable.Get(-1177850005) + num;
      }
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177850018), (object) config.Description, (object) (project != null ? project.Alias : string.Empty), (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// Uses the same add-if-missing pattern for config.Tags, or project.Keywords when a project is
  /// given. Here the entries are comma-separated and only the first field is compared. Example:
  /// with "abc, 1" stored, a new "ABC,2" matches on "abc" and is not added, while "abd,1" is added.
  /// </summary>
  private Setting ApplyKeywordList(JobConfig config, ProjectConfig project, DirectoryEntry target)
  {
    Setting result = new Setting(ResultStatus.NotChanged, string.Empty, null, string.Empty);
    result.Note = StringTable.Get(-1177850072);
    result.Key = StringTable.Get(-1177856458);
    result.Value = null;
    List<string> list = config.Tags;
    if (project != null)
    {
      list = project.Keywords;
      result.Note = StringTable.Get(-1177850082);
    }
    if (target == null)
      return result;
    try
    {
      if (list.Count > 0)
      {
        int num = 0;
        PropertyValueCollection properties = target.Properties[StringTable.Get(-1177850108)];
        foreach (string str in list)
        {
          bool flag = false;
          // The new entry is trimmed as a whole before splitting, while stored values have their
          // first field trimmed. The original, untrimmed string is what gets added.
          string[] strArray1 = str.Trim().Split(',');
          for (int index = 0; index < properties.Count; ++index)
          {
            string[] strArray2 = properties[index].ToString().Split(',');
            if (strArray2[0].Trim().Equals(strArray1[0], StringComparison.OrdinalIgnoreCase))
            {
              flag = true;
              break;
            }
          }
          if (!flag)
          {
            properties.Add((object) str);
            ++num;
          }
        }
        target.CommitChanges();
        result.Kind = ResultStatus.Success;
        result.Key = StringTable.Get(-1177850123) + num;
      }
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177850152), (object) config.Description, (object) (project != null ? project.Alias : string.Empty), (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// Same add-if-missing pattern on the whole text as ApplyNameList. It uses config.Clock.Tags, or
  /// project.Tags.Tags when a project is given, and writes a different target property.
  /// </summary>
  private Setting ApplyTagList(JobConfig config, ProjectConfig project, DirectoryEntry target)
  {
    Setting result = new Setting(ResultStatus.NotChanged, string.Empty, null, string.Empty);
    result.Note = StringTable.Get(-1177850191);
    result.Key = StringTable.Get(-1177856458);
    result.Value = null;
    List<string> fe = config.Clock.Tags;
    if (project != null)
    {
      fe = project.Tags.Tags;
      result.Note = StringTable.Get(-1177850213);
    }
    if (target == null)
      return result;
    try
    {
      if (fe.Count > 0)
      {
        int num = 0;
        PropertyValueCollection properties = target.Properties[StringTable.Get(-1177850235)];
        foreach (string str in fe)
        {
          bool flag = false;
          for (int index = 0; index < properties.Count; ++index)
          {
            if (properties[index].ToString().Equals(str, StringComparison.OrdinalIgnoreCase))
            {
              flag = true;
              break;
            }
          }
          if (!flag)
          {
            properties.Add((object) str);
            ++num;
          }
        }
        target.CommitChanges();
        result.Kind = ResultStatus.Success;
        result.Key = StringTable.Get(-1177850259) + num;
      }
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177850281), (object) config.Description, (object) (project != null ? project.Alias : string.Empty), (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// Applies the five job-level setting groups to a site in a fixed order and returns one Setting
  /// per step, plus a closing Success entry. Each step catches its own errors, so one failed group
  /// does not stop the others. The closing Success entry is added whatever the step results were. A
  /// null site returns an empty list.
  /// </summary>
  public List<Setting> ApplySiteSettings(JobConfig config, DirectoryEntry site)
  {
    List<Setting> xList = new List<Setting>();
    Setting i;
    if (site != null)
    {
      try
      {
        // Passing null for project makes each step use the job-level lists.
        Setting j1 = this.ApplyAccessRestrictions(config, null, site);
        xList.Add(j1);
        Setting j2 = this.ApplyMimeMaps(config, null, site);
        xList.Add(j2);
        Setting j3 = this.ApplyTagList(config, null, site);
        xList.Add(j3);
        Setting j4 = this.ApplyNameList(config, null, site);
        xList.Add(j4);
        Setting j5 = this.ApplyKeywordList(config, null, site);
        xList.Add(j5);
        i = new Setting(ResultStatus.Success, string.Empty, null, string.Empty);
        i.Note = StringTable.Get(-1177850332);
        i.Key = StringTable.Get(-1177849475);
        xList.Add(i);
      }
      catch (Exception ex)
      {
        Setting i1 = new Setting(ResultStatus.Error, string.Empty, null, string.Empty);
        i1.Note = StringTable.Get(-1177850332);
        i1.Key = ex.ToString();
        i1.Value = (object) ex;
        xList.Add(i1);
      }
    }
    return xList;
  }

  /// <summary>
  /// Creates a child entry under the site for one project and applies the project's settings to it.
  /// A null project, a DefaultName equal to the skip value, or a missing Identifier folder each
  /// return a single explanatory entry. A DefaultName matching one of two class names creates the
  /// child with that class; matching neither returns an empty list. Once the child exists, its
  /// properties are written and the five setting groups are applied, in a different order from
  /// ApplySiteSettings.
  /// </summary>
  public List<Setting> CreateChildApplication(JobConfig config, ProjectConfig project, DirectoryEntry site)
  {
    List<Setting> xList = new List<Setting>();
    Setting step = new Setting(ResultStatus.Unknown, string.Empty, null, string.Empty);
    step.Note = StringTable.Get(-1177850358);
    step.Key = StringTable.Get(-1177856458);
    DirectoryEntry child = null;
    try
    {
      if (project == null)
      {
        step.Key = StringTable.Get(-1177850384);
        xList.Add(step);
        return xList;
      }
      // This check comes before the folder check, so a skipped project needs no existing folder.
      if (project.DefaultName == StringTable.Get(-1177850402))
      {
        step.Key = StringTable.Get(-1177850417);
        xList.Add(step);
        return xList;
      }
      if (!Directory.Exists(project.Identifier))
      {
        step.Kind = ResultStatus.NotFound;
        step.Key = StringTable.Get(-1177850441) + project.Identifier;
        xList.Add(step);
        return xList;
      }
      if (project.DefaultName == StringTable.Get(-1177854320))
      {
        // The parent is the site path plus a string-table suffix, and the child is named by
        // project.Alias.
        DirectoryEntry directoryEntry = new DirectoryEntry(site.Path + StringTable.Get(-1177850480));
        child = directoryEntry.Children.Add(project.Alias, StringTable.Get(-1177854320));
        child.CommitChanges();
      }
      // Uses the same class as the root child CreateSite adds, with the same kinds of folder, path
      // and address properties. The path value here is site path + separator + alias.
      if (project.DefaultName == StringTable.Get(-1177858904))
      {
        DirectoryEntry directoryEntry = new DirectoryEntry(site.Path + StringTable.Get(-1177850480));
        child = directoryEntry.Children.Add(project.Alias, StringTable.Get(-1177858904));
        child.Properties[StringTable.Get(-1177852828)].Value = (object) project.Identifier;
        child.Properties[StringTable.Get(-1177852213)][0] = (object) (site.Path + StringTable.Get(-1177850484) + project.Alias);
        child.Properties[StringTable.Get(-1177852923)][0] = (object) project.Author;
        child.Properties[StringTable.Get(-1177852864)][0] = (object) 2;
        child.Properties[StringTable.Get(-1177852878)].Value = (object) project.Label;
        child.CommitChanges();
      }
      if (child != null)
      {
        // The Created entry is added before the remaining property writes, so it stays in the list
        // even if a later write throws and an Error entry follows.
        xList.Add(new Setting(ResultStatus.Created, StringTable.Get(-1177850503) + project.Alias + StringTable.Get(-1177847041), null, StringTable.Get(-1177850532)));
        if (project.Hostname != string.Empty)
          child.Properties[StringTable.Get(-1177852833)].Value = (object) project.Hostname;
        if (!string.IsNullOrEmpty(project.GetPrimaryValue()))
        {
          child.Properties[StringTable.Get(-1177861231)].Value = (object) project.GetPrimaryValue();
          child.Properties[StringTable.Get(-1177853297)].Value = (object) project.GetSecondaryValue();
        }
        if (!string.IsNullOrEmpty(project.Detail))
          child.Properties[StringTable.Get(-1177853321)].Value = (object) project.Detail;
        if (!string.IsNullOrEmpty(project.Comment))
          child.Properties[StringTable.Get(-1177853351)].Value = (object) project.Comment;
        // These four values are written unconditionally, unlike the guarded ones above.
        child.Properties[StringTable.Get(-1177853067)].Value = (object) project.RetryCount;
        child.Properties[StringTable.Get(-1177853081)].Value = (object) project.Priority;
        child.Properties[StringTable.Get(-1177853097)].Value = (object) project.TimeoutSeconds;
        child.Properties[StringTable.Get(-1177853031)].Value = (object) project.LastModifiedTicks;
        child.CommitChanges();
        // Each Apply call receives the project, so it uses the project's lists rather than the
        // job's.
        step = this.ApplyTagList(config, project, child);
        xList.Add(step);
        step = this.ApplyNameList(config, project, child);
        xList.Add(step);
        step = this.ApplyAccessRestrictions(config, project, child);
        xList.Add(step);
        step = this.ApplyMimeMaps(config, project, child);
        xList.Add(step);
        step = this.ApplyKeywordList(config, project, child);
        xList.Add(step);
        // A final commit follows the steps, each of which has already committed its own changes.
        child.CommitChanges();
        xList.Add(new Setting(ResultStatus.Success, StringTable.Get(-1177850548) + project.Alias + StringTable.Get(-1177850562), null, StringTable.Get(-1177850532)));
      }
    }
    catch (Exception ex)
    {
      // Any exception, including one from a null site reaching site.Path, adds an Error entry
      // after the entries already collected.
      step = new Setting(ResultStatus.Error, string.Empty, null, string.Empty);
      step.Note = StringTable.Get(-1177850358);
      step.Key = ex.ToString();
      step.Value = (object) ex;
      xList.Add(step);
    }
    return xList;
  }

  /// <summary>
  /// Creates a child entry named timeline.Name under a machine-level container on the local
  /// machine, not on the server given to the constructor. The child is committed once on creation
  /// and again after its properties are set. CurrentIndex is always written; the other numeric
  /// values only when positive. Durations, when present, are formatted with a string-table format,
  /// logged, and added as one multi-valued property.
  /// </summary>
  public Setting CreateAppPool(Timeline timeline)
  {
    Setting result = new Setting(ResultStatus.Pending, string.Empty, null, string.Empty);
    result.Note = StringTable.Get(-1177846964);
    result.Key = StringTable.Get(-1177856458);
    try
    {
      string str = StringTable.Get(-1177854092) + Environment.MachineName + StringTable.Get(-1177850580);
      DirectoryEntry directoryEntry = new DirectoryEntry(str);
      DirectoryEntry child = directoryEntry.Children.Add(timeline.Name, StringTable.Get(-1177850606));
      child.CommitChanges();
      child.Properties[StringTable.Get(-1177850629)].Value = (object) timeline.CurrentIndex;
      if (timeline.Level > 0)
        child.Properties[StringTable.Get(-1177850651)].Value = (object) timeline.Level;
      if (timeline.EndOffset > 0)
        child.Properties[StringTable.Get(-1177850665)].Value = (object) timeline.EndOffset;
      if (timeline.StartOffset > 0)
        child.Properties[StringTable.Get(-1177850701)].Value = (object) timeline.StartOffset;
      if (timeline.Limit > 0)
        child.Properties[StringTable.Get(-1177850730)].Value = (object) timeline.Limit;
      if (timeline.Offset > 0)
        child.Properties[StringTable.Get(-1177850768)].Value = (object) timeline.Offset;
      if (timeline.Priority > 0)
        child.Properties[StringTable.Get(-1177850786)].Value = (object) timeline.Priority;
      if (timeline.Scale > 0)
        child.Properties[StringTable.Get(-1177850809)].Value = (object) timeline.Scale;
      if (timeline.Durations.Count > 0)
      {
        int num = 0;
        string str1 = string.Empty;
        object[] values = new object[timeline.Durations.Count];
        // values has one slot per duration and num advances once per item, so every slot is
        // filled.
        foreach (TimeSpan timeSpan in timeline.Durations)
        {
          string str2 = timeSpan.ToString(StringTable.Get(-1177850838));
          values[num++] = (object) str2;
          str1 = str1 + str2 + StringTable.Get(-1177853433);
        }
        this.WriteLog(string.Format(StringTable.Get(-1177850841), (object) timeline.Name, (object) str1));
        child.Properties[StringTable.Get(-1177850878)].AddRange(values);
      }
      child.CommitChanges();
      result.Kind = ResultStatus.Created;
      result.Key = StringTable.Get(-1177850912);
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177850931), (object) timeline.Name, (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// Lists the children of the same machine-level container that CreateAppPool writes to. Reports
  /// Found for the first child whose name equals name, ignoring case; otherwise NotFound, or Error
  /// if the container cannot be read.
  /// </summary>
  public Setting AppPoolExists(string name)
  {
    Setting result = new Setting(ResultStatus.NotFound, string.Empty, null, string.Empty);
    result.Note = StringTable.Get(-1177846964);
    result.Key = StringTable.Get(-1177856458);
    try
    {
      string str = StringTable.Get(-1177854092) + Environment.MachineName + StringTable.Get(-1177850580);
      foreach (DirectoryEntry child in new DirectoryEntry(str).Children)
      {
        if (child.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
        {
          result.Key = StringTable.Get(-1177847255) + name;
          result.Kind = ResultStatus.Found;
          break;
        }
      }
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177847268), (object) name, (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// Builds a path from the machine name, parentName and a suffix, then looks among its children
  /// for childName, ignoring case. The path is also passed to the error log.
  /// </summary>
  public Setting FindAppPool(string parentName, string childName)
  {
    Setting result = new Setting(ResultStatus.NotFound, string.Empty, null, string.Empty);
    result.Note = StringTable.Get(-1177850973);
    result.Key = StringTable.Get(-1177856458);
    string str = StringTable.Get(-1177854092) + Environment.MachineName + StringTable.Get(-1177850989) + parentName + StringTable.Get(-1177850480);
    try
    {
      DirectoryEntry parent = new DirectoryEntry(str);
      foreach (DirectoryEntry child in parent.Children)
      {
        if (child.Name.Equals(childName, StringComparison.OrdinalIgnoreCase))
        {
          result.Key = StringTable.Get(-1177851004) + childName;
          result.Kind = ResultStatus.Found;
          break;
        }
      }
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177851028), (object) childName, (object) ex.ToString(), (object) str));
    }
    return result;
  }

  /// <summary>
  /// Builds the same parent path as FindAppPool. It asks that entry, through Invoke, to create a
  /// child with a class name from the string table and document.GetKey() as its name. It then sets
  /// two properties from document and commits.
  /// </summary>
  public Setting CreateIisUser(string parentName, Document document, bool replace)
  {
    Setting result = new Setting(ResultStatus.Pending, string.Empty, null, string.Empty);
    result.Note = StringTable.Get(-1177850973);
    result.Key = StringTable.Get(-1177856458);
    try
    {
      // Only three of the five slots are filled. string.Concat treats the two null slots as empty,
      // so the path is prefix + machine name + parent part.
      string[] strArray = new string[5];
      int index1 = 0;
      string str1 = StringTable.Get(-1177854092);
      strArray[index1] = str1;
      int index2 = 1;
      string machineName = Environment.MachineName;
      strArray[index2] = machineName;
      int index3 = 2;
      string str2 = StringTable.Get(-1177850989) + parentName + StringTable.Get(-1177850480);
      strArray[index3] = str2;
      string path = string.Concat(strArray);
      DirectoryEntry directoryEntry1 = (DirectoryEntry) new DirectoryEntry(path).Invoke(StringTable.Get(-1177851079), new object[2]
      {
        (object) StringTable.Get(-1177851082),
        (object) document.GetKey()
      });
      directoryEntry1.Properties[StringTable.Get(-1177852828)].Value = (object) document.Author;
      directoryEntry1.Properties[StringTable.Get(-1177853067)].Value = (object) document.Index;
      directoryEntry1.CommitChanges();
      result.Kind = ResultStatus.Created;
      result.Key = StringTable.Get(-1177851107) + document.Author;
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177852121), (object) document.GetKey(), (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// The whole result comes from AccessHelper.CheckUser, so the key and note set here remain only
  /// when that call throws.
  /// </summary>
  public Setting LookupSite(string name)
  {
    Setting result = new Setting(ResultStatus.NotFound, string.Empty, null, string.Empty);
    result.Key = StringTable.Get(-1177856458);
    result.Note = StringTable.Get(-1177851152);
    try
    {
      result = AccessHelper.CheckUser(name);
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177847346), (object) name, (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// Creates an enabled local account in the machine context, with a password that never expires.
  /// On success Kind becomes Created and Key keeps its default.
  /// </summary>
  public Setting CreateUser(string name, string userPassword, string description)
  {
    Setting result = new Setting(ResultStatus.Pending, string.Empty, null, string.Empty);
    result.Key = StringTable.Get(-1177856458);
    result.Note = StringTable.Get(-1177856290);
    try
    {
      new UserPrincipal(this.principalContext, name, userPassword, true)
      {
        PasswordNeverExpires = true,
        Description = description
      }.Save();
      result.Kind = ResultStatus.Created;
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177847312), (object) name, (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// Creates a local group with the given name in the machine context. A failure, such as a name
  /// already in use, ends as Error.
  /// </summary>
  public Setting CreateGroup(string name)
  {
    Setting result = new Setting(ResultStatus.Pending, string.Empty, null, string.Empty);
    result.Key = StringTable.Get(-1177856458);
    result.Note = StringTable.Get(-1177851168);
    try
    {
      new GroupPrincipal(this.principalContext, name).Save();
      result.Kind = ResultStatus.Created;
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177847398), (object) name, (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// The result is replaced by the return value of AccessHelper.CheckGroup; only an exception
  /// leaves this method's defaults in place.
  /// </summary>
  public Setting LookupAccount(string name)
  {
    Setting result = new Setting(ResultStatus.NotFound, string.Empty, null, string.Empty);
    result.Key = StringTable.Get(-1177856458);
    result.Note = StringTable.Get(-1177851181);
    try
    {
      result = AccessHelper.CheckGroup(name);
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177847447), (object) name, (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// Passes on the result from AccessHelper.AddUserToGroup unchanged. Error results are also logged
  /// with the group and the error text, and Skipped results with the member and group names.
  /// </summary>
  public Setting AddMemberToGroup(string groupName, string memberName)
  {
    Setting result = new Setting(ResultStatus.Unknown, string.Empty, null, string.Empty);
    result.Key = StringTable.Get(-1177856458);
    result.Note = StringTable.Get(-1177851196);
    try
    {
      result = AccessHelper.AddUserToGroup(groupName, memberName);
      if (result.Kind == ResultStatus.Error)
        this.WriteLog(string.Format(StringTable.Get(-1177847482), (object) groupName, (object) result.Key));
      else if (result.Kind == ResultStatus.Skipped)
        this.WriteLog(string.Format(StringTable.Get(-1177847542), (object) memberName, (object) groupName));
    }
    catch (Exception ex)
    {
      result.Kind = ResultStatus.Error;
      result.Key = ex.Message;
      result.Value = (object) ex;
      this.WriteLog(string.Format(StringTable.Get(-1177847482), (object) groupName, (object) ex.ToString()));
    }
    return result;
  }

  /// <summary>
  /// Scans the site IDs, returns the next one to use.
  /// </summary>
  private int GetNextSiteId(DirectoryEntry root)
  {
    // Starts at 1, so a root with no site children gives ID 1, and children of other classes are
    // ignored. Example: site names 1, 3 and 2, in that order, move num to 2, then 4, and it stays
    // 4.
    int num = 1;
    foreach (DirectoryEntry child in root.Children)
    {
      if (child.SchemaClassName == StringTable.Get(-1177852689))
      {
        // Convert.ToInt32 throws on a non-numeric site name, and the exception reaches the catch
        // in CreateSite.
        int int32 = Convert.ToInt32(child.Name);
        if (int32 >= num)
          num = int32 + 1;
      }
    }
    return num;
  }
}
