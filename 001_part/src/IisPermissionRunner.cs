/*
 * Runs a provisioning pass over the lists held by MainForm: local accounts, application pools,
 * sites and their child applications, virtual directories, groups and NTFS permissions, and then
 * writes the account records to a numbered text file. The constructor copies the form's check
 * boxes and combo selections into fields, so a run mostly ignores later changes on the form;
 * Scan_exchange_sites and apply_project_settings still read some controls directly. Start creates
 * the needed directories and, if asked, reassigns application pools on the calling thread. It then
 * starts one worker thread. Options.MajorVersion picks the stage chain: DirectoryProvisioner for
 * version 6, IisSiteManager for 7 and above. Each stage reports through Invoke-based UI setters
 * and a daily file logger, and polls a lock-guarded stop flag that RequestCancel sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.DirectoryServices;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.AccessControl;
using System.Linq;
using Microsoft.Web.Administration;

public sealed partial class IisPermissionRunner
{
    ////////////////////////////////////////////////////////////////////////////////////////////
    #region --PRIVATE FIELDS & CONSTRUCTORS--
    private Thread thread = null;
    /// <summary>
    /// The form's public controls and lists are both the input and the output of a run: stages read
    /// its collections, and the worker writes progress bars, labels and grid rows back through the
    /// setters further down.
    /// </summary>
    private MainForm mainform;
    /// <summary>
    /// The constructor overwrites the initial 6 with options.MajorVersion. Start then launches
    /// startworkiis for 6 and startworkexchange for 7 or higher. Any other value starts no worker
    /// at all.
    /// </summary>
    private int exchangeMimeType = 6;
    /// <summary>
    /// The constructor seeds this from keepTagsCheck. Scan_exchange_sites, when it runs, replaces
    /// it with its replace option. Whatever value is left is passed to
    /// IisSiteManager.CreateAppPool.
    /// </summary>
    private bool b_excmime;
    /// <summary>
    /// When set, create_groups also adds members to groups that already existed. When clear, it
    /// only fills the groups it created itself.
    /// </summary>
    private bool b_srccheck;
    /// <summary>
    /// Controls the fixed account that set_directory_permissions grants on every site folder in
    /// non-advanced mode. Clear means ReadAndExecute; set leaves the rights at the FileSystemRights
    /// zero value. Advanced mode forces it false.
    /// </summary>
    private bool b_os;
    /// <summary>
    /// Same role as b_os, but for each site's own identity in non-advanced mode. Advanced mode
    /// forces it false and uses b_db instead.
    /// </summary>
    private bool b_mws;
    /// <summary>
    /// Site identifier given to the virtual-directory and version-6 user calls. The constructor
    /// derives it from the group combo text.
    /// </summary>
    private string siteid = string.Empty;
    /// <summary>
    /// Group that add_users_to_group puts every document account into. It stays empty when the
    /// combo holds the excluded StringTable entry, and empty skips that whole stage.
    /// </summary>
    private string iispath = string.Empty;
    /// <summary>
    /// Group that create_accounts adds each pagesA account to. Empty skips that membership step.
    /// </summary>
    private string wwwdir = string.Empty;
    /// <summary>
    /// Output path for write_ntfsrights. The constructor fixes it once, so every run of this
    /// instance writes the same file.
    /// </summary>
    private string cfg = string.Empty;
    /// <summary>
    /// Stop flag shared by the calling thread and the worker. RequestCancel, IsCancelRequested and
    /// finish_run access it under syncroot. Start clears it before the worker thread exists.
    /// </summary>
    private bool boolIsStop = false;
    /// <summary>
    /// Lock object for boolIsStop. It is created at the end of the constructor, so RequestCancel
    /// and IsCancelRequested are only usable on a fully constructed instance.
    /// </summary>
    object syncroot;
    /// <summary>
    /// Rights for document accounts on their own folders in set_directory_permissions. Clear grants
    /// ReadAndExecute; set leaves the zero value.
    /// </summary>
    private bool b_rwo;
    /// <summary>
    /// Advanced mode, true only when advancedModeCheck is both checked and enabled. It changes the
    /// option overrides in the constructor, the pool options, the site-folder identities and the
    /// permission rules.
    /// </summary>
    private bool b_ap;
    /// <summary>
    /// Together with b_ap, this decides whether Start calls Scan_exchange_sites. Advanced mode
    /// forces it false, so in that mode b_ap alone triggers the scan.
    /// </summary>
    private bool b_ab;
    /// <summary>
    /// In startworkexchange, when set, it skips create_accounts, group membership, group creation,
    /// folder permissions and the account creation inside create_virtual_directories.
    /// </summary>
    private bool b_awo;
    /// <summary>
    /// Only assigned in advanced mode, so it is false otherwise. It turns on the checksourcedir
    /// bookkeeping and the ACL rewrite in set_directory_permissions.
    /// </summary>
    private bool b_foc;
    /// <summary>
    /// Copied into IsBusy of every job in the constructor.
    /// </summary>
    private bool b_ds;
    /// <summary>
    /// Despite its prefix this holds text: a runtime value that apply_pool_options writes into a
    /// pool's Summary. It is empty unless advanced mode and exportIncludeCheck are both on.
    /// </summary>
    private string b_lop = string.Empty;
    /// <summary>
    /// Copied into IsPaused of every job. It is also the update flag passed to CreateSite and
    /// CreateOrUpdateSite.
    /// </summary>
    private bool b_ca;
    /// <summary>
    /// File log that receives every log_message line and the per-pool records written by
    /// Scan_exchange_sites.
    /// </summary>
    private DailyFileLogger logger;
    /// <summary>
    /// Advanced-mode counterpart of b_mws. Clear grants ReadAndExecute to the site identity; set
    /// leaves the zero value.
    /// </summary>
    private bool b_db;
    /// <summary>
    /// When set, accounts that already exist get their value reapplied through
    /// AccessHelper.SetPassword in create_accounts and create_virtual_directories.
    /// </summary>
    private bool b_dl;

    /// <summary>
    /// Order matters here: the b_ap block runs after the plain reads and overrides several of them,
    /// and the album loop copies flags that must already be final.
    /// </summary>
    public IisPermissionRunner(MainForm entrymain)
    {
        // Base name of the output file, in the application's directory. The loop below appends a
        // number and a suffix.
        cfg = AppDomain.CurrentDomain.BaseDirectory + StringTable.Get(-1177851533);
        // Takes the first numbered name that does not exist yet. For example, if candidates 1 and
        // 2 exist, candidate 3 is used. If all 999 exist, cfg keeps the bare base name without
        // number or suffix.
        for (int i = 1; i < 1000; i++)
        {
            string temp_cfg = cfg + i + StringTable.Get(-1177862842);
            if (!File.Exists(temp_cfg))
            {
                cfg = temp_cfg;
                break;
            }
        }
        mainform = entrymain;
        exchangeMimeType = mainform.options.MajorVersion;
        b_excmime = mainform.keepTagsCheck.Checked;
        b_srccheck = mainform.overwriteCheck.Checked;
        b_rwo = mainform.trimCheck.Checked;
        b_mws = mainform.allowCloseCheck.Checked;
        b_os = mainform.allowRetryCheck.Checked;
        b_ca = mainform.deleteSourceCheck.Checked;
        b_awo = mainform.welcomeAgreeCheck.Checked;
        b_ds = mainform.exportSkipCheck.Checked;
        b_dl = mainform.statsShowCheck.Checked;

        // Both conditions are needed: a checked but disabled box does not count. The ternary gives
        // the same value as the && expression alone.
        b_ab = mainform.exportCheckThree.Checked && mainform.exportCheckThree.Enabled ? true : false;
        b_ap = mainform.advancedModeCheck.Checked && mainform.advancedModeCheck.Enabled ? true : false;

        // Advanced mode forces the non-advanced rights flags and b_ab off, and reads the
        // advanced-only flags b_db, b_lop and b_foc.
        if(b_ap)
        {
            b_mws = false;
            b_os = false;
            b_db = mainform.advancedOptionCheck.Checked;
            b_ab = false;

            b_lop = string.Empty;
            if(mainform.exportIncludeCheck.Checked)
                b_lop = mainform.exportFormatCombo.Text;

            b_foc = mainform.credentialsCheck.Checked;
        }

        logger = new DailyFileLogger(StringTable.Get(-1177862869), string.Empty);

        // No selection leaves siteid empty.
        if(mainform.groupCombo.SelectedItem != null)
        {
            siteid = mainform.groupCombo.SelectedItem.ToString();
            if(!string.IsNullOrEmpty(siteid))
            {
                // Keeps the text before the first marker, trimmed. If the marker is missing, the
                // whole item text is used.
                int openbracketpos = siteid.IndexOf(StringTable.Get(-1177862876));
                if(openbracketpos != -1)
                {
                    siteid = siteid.Substring(0, openbracketpos).Trim();
                }
            }

            // For version 6, the text after a second marker can replace the value computed above.
            if(exchangeMimeType == 6)
            {
                string test = mainform.groupCombo.SelectedItem.ToString();
                int parethstart = test.IndexOf(StringTable.Get(-1177862895));
                if(parethstart != -1)
                {
                    // Skips the three characters starting at the marker, trims, then drops the
                    // last character. For example, a marker at index 5 makes the text start at
                    // index 8. The result is used only when something non-empty is left.
                    test = test.Substring(parethstart + 3).Trim();
                    if(test.Length > 1)
                    {
                        test = test.Substring(0 , test.Length - 1).Trim();
                        if(!string.IsNullOrEmpty(test))
                            siteid = test;
                    }
                }
            }
        }

        // The combo's excluded entry, compared case-insensitively, counts the same as no
        // selection.
        iispath = string.Empty;
        if(mainform.encodingCombo.SelectedItem != null)
        {
            string temp = mainform.encodingCombo.SelectedItem.ToString();
            if(! temp.Equals(StringTable.Get(-1177851891), StringComparison.OrdinalIgnoreCase))
            {
                iispath = temp;
            }
        }

        wwwdir = string.Empty;
        if(mainform.formatCombo.SelectedItem != null)
        {
            string temp = mainform.formatCombo.SelectedItem.ToString();
            if(! temp.Equals(StringTable.Get(-1177851891), StringComparison.OrdinalIgnoreCase))
            {
                wwwdir = temp;
            }
        }

        // Runs after the b_ap overrides. Every job carries the final b_ca and b_ds values before
        // any stage reads them.
        foreach(JobConfig i in mainform.albums)
        {
            i.IsPaused = b_ca;
            i.IsBusy = b_ds;
        }

        syncroot = new object();
    }
    #endregion
    ////////////////////////////////////////////////////////////////////////////////////////////
    #region --PUBLIC METHODS--
    public void Start()
    {
        // Sets up a run on the calling thread, then hands the rest to a worker. Directory creation
        // and the optional pool rewrite finish before the thread starts, so the stages always see
        // the rewritten folders list.
        set_progress(0);
        log_message(StringTable.Get(-1177862901), StringTable.Get(-1177862917), StringTable.Get(-1177862935), StringTable.Get(-1177862937));

        // Clears any stop left by an earlier finish_run. Without this, a second Start on the same
        // instance would make every stage return at its first cancellation check.
        boolIsStop = false;

        log_message(StringTable.Get(-1177854993), StringTable.Get(-1177862957), StringTable.Get(-1177862935), StringTable.Get(-1177862937));
        // Runs synchronously on the caller, so a slow file system blocks the UI here rather than
        // the worker.
        setselectdeselect();
        log_message(StringTable.Get(-1177854993), StringTable.Get(-1177862957), StringTable.Get(-1177849881), StringTable.Get(-1177862976));

        // Rewrites job tokens and the folders list before either chain reads them.
        if(b_ab || b_ap)
        {
            Scan_exchange_sites();
        }

        // MajorVersion 7 and higher all take the IisSiteManager chain. Return keeps the version-6
        // branch from also running.
        if(exchangeMimeType == 7 || exchangeMimeType >= 8)
        {
            thread = new Thread(startworkexchange);
            thread.Start();
            return;
        }
        if(exchangeMimeType == 6)
        {
            thread = new Thread(startworkiis);
            thread.Start();
        }
    }
    /// <summary>
    /// Has an effect only after Start has created a worker. Before that, the flag is left alone.
    /// The stages notice the request at their next IsCancelRequested check, not at once.
    /// </summary>
    public void RequestCancel()
    {
        if (thread != null)
        {
            bool lockWasTaken = false;

            try
            {
                // The ref overload records whether the lock was really acquired, so the finally
                // block releases it only then.
                Monitor.Enter(syncroot, ref lockWasTaken);
                boolIsStop = true;
            }
            finally
            {
                if (lockWasTaken) Monitor.Exit(syncroot);
            }
        }
    }
    /// <summary>
    /// Polled by every stage between steps. It also returns true after finish_run, until the next
    /// Start clears the flag.
    /// </summary>
    public bool IsCancelRequested()
    {
        bool result = false;
        bool lockWasTaken = false;
        try
        {
            Monitor.Enter(syncroot, ref lockWasTaken);
            result = boolIsStop;
        }
        finally
        {
            if (lockWasTaken) Monitor.Exit(syncroot);
        }
        return result;
    }
    #endregion --PUBLIC METHODS--
    ////////////////////////////////////////////////////////////////////////////////////////////
    #region --PRIVATE METHODS--
    private void Scan_exchange_sites()
    {
        // Rewrites job tokens and application pools before the worker runs. Each job gets a new
        // pool copied from its former pool, and only the job's former pool is then removed from
        // folders.
        string summary = StringTable.Get(-1177862982);
        // Each option comes from the advanced controls when b_ap is set and from the export
        // controls otherwise. A control counts only when it is both checked and enabled.
        bool replaceOption = b_ap ? mainform.advancedCheckTwo.Checked && mainform.advancedCheckTwo.Enabled : mainform.exportCheckTwo.Checked && mainform.exportCheckTwo.Enabled;
        bool disablePools = b_ap ? mainform.advancedCheckOne.Checked && mainform.advancedCheckOne.Enabled : mainform.exportCheckOne.Checked && mainform.exportCheckOne.Enabled;
        bool renameSites = b_ap ? mainform.exportRadioFour.Checked && mainform.exportRadioFour.Enabled : mainform.exportRadioTwo.Checked && mainform.exportRadioTwo.Enabled;
        bool usePrefix = b_ap ? mainform.exportRadioThree.Checked && mainform.exportRadioThree.Enabled : mainform.exportRadioOne.Checked && mainform.exportRadioOne.Enabled;
        string prefix = b_ap ? mainform.exportNameBox.Text : mainform.exportPathBox.Text;

        // Builds the option summary shown on the form. For b_lop it shows the no-value text when
        // empty and the value itself otherwise.
        string str_body = StringTable.Get(-1177863000) + (b_ap ? StringTable.Get(-1177863044) : StringTable.Get(-1177863009));
        str_body += StringTable.Get(-1177863071) + (replaceOption ? StringTable.Get(-1177854288) : StringTable.Get(-1177854265));
        str_body += StringTable.Get(-1177863095) + (disablePools ? StringTable.Get(-1177854288) : StringTable.Get(-1177854265));
        str_body += StringTable.Get(-1177863117) + (string.IsNullOrEmpty(b_lop) ? StringTable.Get(-1177854265) : b_lop);
        str_body += StringTable.Get(-1177863138) + (renameSites ? StringTable.Get(-1177854288) : StringTable.Get(-1177854265));
        str_body += StringTable.Get(-1177863170) + (usePrefix ? StringTable.Get(-1177854288) : StringTable.Get(-1177854265));
        str_body += StringTable.Get(-1177863202) + prefix;
        mainform.ShowSummary(str_body);

        log_message(StringTable.Get(-1177863217), StringTable.Get(-1177863237), StringTable.Get(-1177862935), StringTable.Get(-1177862937));
        // The chosen replace option replaces the constructor's keepTagsCheck value for the rest of
        // the run.
        b_excmime = replaceOption;
        // Start value for prefixed names. It is incremented per job so names stay distinct within
        // one scan.
        long timeoflongstrings = DateTime.UtcNow.Ticks;

        // A single context is reused. Its entry field is updated each iteration, so MatchesFolder
        // always compares against the current job.
        EntryContext context = new EntryContext();
        foreach (JobConfig site in mainform.albums)
        {
            context.entry = site;
            string version = string.Empty;
            // Keeps the token from before any rename. MatchesFolder and the shared-pool test for
            // children both compare against this saved value.
            site.Location = site.Token;
            site.IsReady = b_ap;
            if (renameSites)
            {
                // Name derived from the description, or from the job's steps when the description
                // reduces to empty.
                site.Token = determinatehash(site.Description, site.Steps);
            }
            // Applied after the rename, so it wins when both options are on. An empty prefix falls
            // back to a fixed StringTable value. For example, with start value T the first job
            // gets prefix, separator, T and the second gets prefix, separator, T+1.
            if (usePrefix)
            {
                if (string.IsNullOrEmpty(prefix))
                {
                    prefix = StringTable.Get(-1177863262);
                }
                site.Token = prefix + StringTable.Get(-1177863277) + (timeoflongstrings++).ToString();
            }

            // May be null when no pool carries the old token. apply_pool_options then uses its
            // defaults, and the Remove below fails and logs.
            Timeline existing = mainform.folders.Find(context.MatchesFolder);
            Timeline pool = new Timeline();
            pool.Name = site.Token;
            // The pool's runtime value comes from the first three characters of the job's Target;
            // see determinatehash.
            pool.Summary = determinatehash(site.Target);
            version = pool.Summary;
            apply_pool_options(pool, existing, disablePools);
            // The new pool is added before the former one is removed, so both sit in folders while
            // the children are scanned.
            mainform.folders.Add(pool);
            logger.Log(string.Concat(new string[]
            {
                StringTable.Get(-1177863311), site.Description,
                StringTable.Get(-1177863314), site.Location,
                StringTable.Get(-1177863344), version,
                StringTable.Get(-1177863351), site.Token,
                StringTable.Get(-1177863344), b_lop,
                StringTable.Get(-1177847766)
            }), StringTable.Get(-1177856493));

            // Linked to the job's context; MatchesChildFolder only reads child.Region.
            ChildContext childContext = new ChildContext();
            childContext.parent = context;
            foreach (ProjectConfig child in site.Attachments)
            {
                childContext.child = child;
                // Keeps the child's original pool name before Author is overwritten.
                child.Region = child.Author;
                child.IsReady = b_ap;
                // A child whose pool matched the job's old token, or had none, moves to the job's
                // new pool and gets no pool of its own.
                if (site.Location.Equals(child.Region, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(child.Region))
                {
                    child.Author = site.Token;
                }
                else
                {
                    // Otherwise the child gets its own pool, named new token, separator, alias,
                    // and copied from the pool it used before. That former child pool stays in
                    // folders.
                    child.Author = site.Token + StringTable.Get(-1177862715) + child.Alias;
                    Timeline childExisting = mainform.folders.Find(childContext.MatchesChildFolder);
                    Timeline childPool = new Timeline();
                    childPool.Name = child.Author;
                    childPool.Summary = determinatehash(child.Summary);
                    version = childPool.Summary;
                    apply_pool_options(childPool, childExisting, disablePools);
                    mainform.folders.Add(childPool);
                    logger.Log(string.Concat(new string[]
                    {
                        StringTable.Get(-1177863311), site.Description,
                        StringTable.Get(-1177854140), child.Alias,
                        StringTable.Get(-1177863314), child.Region,
                        StringTable.Get(-1177863344), version,
                        StringTable.Get(-1177863351), child.Author,
                        StringTable.Get(-1177863344), b_lop,
                        StringTable.Get(-1177847766)
                    }), StringTable.Get(-1177856493));
                }
            }

            // Remove returns false when existing is null or not in the list; that case is only
            // logged.
            if (!mainform.folders.Remove(existing))
            {
                log_message(StringTable.Get(-1177863217), StringTable.Get(-1177863237), StringTable.Get(-1177863363), StringTable.Get(-1177863383));
            }
        }

        // The summary counts all jobs scanned, whatever their individual outcome.
        summary += mainform.albums.Count;
        log_message(StringTable.Get(-1177863217), StringTable.Get(-1177863237), StringTable.Get(-1177863403), summary);
        log_message(StringTable.Get(-1177863217), StringTable.Get(-1177863237), StringTable.Get(-1177849881), StringTable.Get(-1177862976));
    }

    private void apply_pool_options(Timeline pool, Timeline existing, bool disablePools)
    {
        // Copies settings into a freshly built pool from the pool it replaces, if any, and applies
        // the run-wide options.
        if (!string.IsNullOrEmpty(b_lop))
        {
            // Only two specific Summary values are replaced by b_lop. Any other derived value is
            // kept.
            if (pool.Summary.Equals(StringTable.Get(-1177863285), StringComparison.OrdinalIgnoreCase) || pool.Summary.Equals(StringTable.Get(-1177863290), StringComparison.OrdinalIgnoreCase))
            {
                pool.Summary = b_lop;
            }
        }
        // The disable option is stored inverted as visibility.
        pool.IsVisible = !disablePools;
        if (b_ap)
        {
            // Advanced mode always uses index 4. Otherwise the former pool's index is kept, or 2
            // is used when there is no former pool. create_app_pools gives index 3 special
            // identity handling.
            pool.CurrentIndex = 4;
        }
        else
        {
            pool.CurrentIndex = existing != null ? existing.CurrentIndex : 2;
        }
        // The list contents are appended rather than assigned, so the new pool gets its own lists
        // filled with the former pool's items.
        if (existing != null)
        {
            pool.Level = existing.Level;
            pool.Priority = existing.Priority;
            pool.Offset = existing.Offset;
            pool.Limit = existing.Limit;
            pool.EndOffset = existing.EndOffset;
            pool.StartOffset = existing.StartOffset;
            pool.Durations.AddRange(existing.Durations);
            pool.Items.AddRange(existing.Items);
        }
    }

    /// <summary>
    /// A null, empty or shorter-than-four string gives the default value. From four characters on,
    /// the result is a fixed prefix plus the first three characters. For example, "abcd" gives
    /// prefix plus "abc", while "abc" gives the default.
    /// </summary>
    private string determinatehash( string url)
    {
        string result = StringTable.Get(-1177872929);
        if(!string.IsNullOrEmpty(url))
        {
            if(url.Length >= 4)
                result = StringTable.Get(-1177873170) + url.Substring(0, 3);
            else
                result = StringTable.Get(-1177872929);
        }

        return result;
    }

    /// <summary>
    /// Builds a name from url by stripping everything the StringTable pattern matches. If nothing
    /// is left, it falls back to the steps' targets, then to a timestamp.
    /// </summary>
    private string determinatehash( string url, List<HostPortEntry> ccc)
    {
        string result = url;

        // A url made up only of matching characters becomes empty and triggers the fallbacks
        // below.
        result = Regex.Replace(result, StringTable.Get(-1177863424), string.Empty, RegexOptions.None);

        if(string.IsNullOrEmpty(result))
        {
            // Takes the first non-empty Target in list order, trimmed.
            foreach(HostPortEntry tempdir in ccc)
            {
                if(!string.IsNullOrEmpty(tempdir.Target))
                {
                    result = tempdir.Target.Trim();
                    break;
                }
            }
            if(string.IsNullOrEmpty(result))
            {
                // Last resort: a fixed prefix plus the current UTC ticks, so two calls in the same
                // tick can give the same name.
                result = StringTable.Get(-1177863438) + DateTime.UtcNow.Ticks.ToString();
            }
        }

        return result;
    }
    /// <summary>
    /// All the setters below follow one pattern. Called from the worker, they re-invoke themselves
    /// on the control's UI thread through a matching delegate. Control.Invoke waits for completion,
    /// so the worker pauses until the UI has applied each value.
    /// </summary>
    private void set_przind(bool state)
    {
        if(mainform.startButton.InvokeRequired)
        {
            BoolSetter dd = new BoolSetter(set_przind);
            mainform.startButton.Invoke(dd, new object[]{state});
        }
        else
            mainform.startButton.Enabled = state;
    }
    /// <summary>
    /// Only finish_run re-enables this button; a stopped run leaves it as it is.
    /// </summary>
    private void set_databaseresetdirdetdel(bool state)
    {
        if(mainform.backButton.InvokeRequired)
        {
            BoolSetter dd = new BoolSetter(set_databaseresetdirdetdel);
            mainform.backButton.Invoke(dd, new object[]{state});
        }
        else
            mainform.backButton.Enabled = state;
    }
    /// <summary>
    /// Progress text, usually "done of total" built from a StringTable format.
    /// </summary>
    private void set_label(string text)
    {
        if(mainform.elapsedLabel.InvokeRequired)
        {
            TextSetter dd = new TextSetter(set_label);
            mainform.elapsedLabel.Invoke(dd, new object[]{text});
        }
        else
            mainform.elapsedLabel.Text = text;
    }
    /// <summary>
    /// Overall progress. Stages move it in fixed steps, for example 10 to 15 for pools, ending at
    /// 100 in finish_run.
    /// </summary>
    private void set_progress(int value)
    {
        if(mainform.progressBar.InvokeRequired)
        {
            IntSetter dd = new IntSetter(set_progress);
            mainform.progressBar.Invoke(dd, new object[]{value});
        }
        else
            mainform.progressBar.Value = value;
    }
    /// <summary>
    /// Per-stage bar. Each stage sets the maximum to its own item count before moving the value.
    /// </summary>
    private void algoh_max(int maximum)
    {
        if(mainform.secondProgressBar.InvokeRequired)
        {
            IntSetter dd = new IntSetter(algoh_max);
            mainform.secondProgressBar.Invoke(dd, new object[]{maximum});
        }
        else
            mainform.secondProgressBar.Maximum = maximum;
    }
    private void algoh_value(int value)
    {
        if(mainform.secondProgressBar.InvokeRequired)
        {
            IntSetter dd = new IntSetter(algoh_value);
            mainform.secondProgressBar.Invoke(dd, new object[]{value});
        }
        else
            mainform.secondProgressBar.Value = value;
    }
    /// <summary>
    /// Adds one row to the output grid, marshalled the same way as the setters.
    /// </summary>
    private void log_message(DateTime eventtime, string grp, string action, string desc, string message)
    {
        if(mainform.outputGrid.InvokeRequired)
        {
            RowAdder dd = new RowAdder(log_message);
            mainform.outputGrid.Invoke(dd, new object[]{eventtime, grp, action, desc, message});
        }
        else
            mainform.outputGrid.Rows.Add(eventtime, grp, action, desc, message);
    }
    /// <summary>
    /// Writes the row to the daily file log, tab-separated, and then to the grid.
    /// </summary>
    private void log_message(string grp, string action, string desc, string message)
    {
        logger.Log(string.Concat(new object[] { grp, '\t', action, '\t', desc, '\t', message }), StringTable.Get(-1177856493));
        log_message(DateTime.Now, grp, action, desc, message);
        // One particular status value re-enables the start button. stopped_with logs that value,
        // so every stop reported through it makes Start usable again.
        if (desc.Equals(StringTable.Get(-1177863459), StringComparison.OrdinalIgnoreCase))
        {
            set_przind(true);
        }
    }
    /// <summary>
    /// Creates missing folders before the worker starts. This covers inactive jobs and their
    /// children, and disabled documents whose Author is not the excluded value.
    /// </summary>
    private void setselectdeselect()
    {
        foreach(JobConfig site in mainform.albums)
        {
            if(!site.IsActive)
            {
                ensure_directory(site.Label);

                foreach(ProjectConfig child in site.Attachments)
                {
                    // Children with the excluded DefaultName get no folder;
                    // ensure_application_folders and create_child_applications skip the same
                    // value.
                    if(child.DefaultName != StringTable.Get(-1177850402))
                        ensure_directory(child.Identifier);
                }
            }
        }

        foreach(Document doc in mainform.files)
        {
            if(!doc.IsEnabled && !doc.Author.Equals(StringTable.Get(-1177872677)))
            {
                ensure_directory(doc.Author);
            }
        }
    }
    /// <summary>
    /// Blank paths and folders that already exist are left alone. Each folder actually created is
    /// logged.
    /// </summary>
    private void ensure_directory(string path)
    {
        if (path.Trim() == string.Empty)
        {
            return;
        }
        if (!Directory.Exists(path))
        {
            try
            {
                Directory.CreateDirectory(path);
                log_message(StringTable.Get(-1177854993), StringTable.Get(-1177862957), StringTable.Get(-1177873977), path);
            }
            catch (Exception ex)
            {
                // A failed creation is logged, never rethrown, so one bad path does not stop the
                // loop in the caller.
                log_message(StringTable.Get(-1177854993), StringTable.Get(-1177862957), StringTable.Get(-1177846050), path + StringTable.Get(-1177863453) + ex.Message);
            }
        }
    }
    /// <summary>
    /// Maps five result kinds to grid status values. Any other kind, such as Created or Exists,
    /// writes nothing.
    /// </summary>
    private void log_result(Setting result, string grp, string action)
    {
        switch (result.Kind)
        {
            case ResultStatus.Success:
                log_message(grp, action, StringTable.Get(-1177873977), result.Key);
                break;
            case ResultStatus.Error:
                log_message(grp, action, StringTable.Get(-1177846050), result.Key);
                break;
            case ResultStatus.NotFound:
                log_message(grp, action, StringTable.Get(-1177874013), result.Key);
                break;
            case ResultStatus.NotRun:
                log_message(grp, action, StringTable.Get(-1177869009), result.Key);
                break;
            case ResultStatus.Warning:
                log_message(grp, action, StringTable.Get(-1177869025), result.Key);
                break;
        }
    }

    /// <summary>
    /// Version-6 follow-up for a newly created site: certificate binding, site settings, then one
    /// application per child. It checks for cancellation between steps.
    /// </summary>
    private void apply_legacy_site(DirectoryProvisioner provisioner, JobConfig site, DirectoryEntry siteEntry)
    {
        if (IsCancelRequested())
        {
            return;
        }
        // A null entry means the created site could not be opened. It is logged, and the follow-up
        // steps are skipped.
        if (siteEntry == null)
        {
            log_message(StringTable.Get(-1177863479), site.Description, StringTable.Get(-1177873977), StringTable.Get(-1177863493));
            return;
        }

        Setting result = provisioner.BindCertificate(site, siteEntry);
        log_result(result, StringTable.Get(-1177853400), site.Description);
        if (IsCancelRequested())
        {
            return;
        }

        List<Setting> results = provisioner.ApplySiteSettings(site, siteEntry);
        foreach (Setting item in results)
        {
            log_result(item, StringTable.Get(-1177863550), site.Description);
        }

        // Children are handled in the order of site.Attachments. Unlike create_child_applications,
        // no sorting by location happens here.
        foreach (ProjectConfig child in site.Attachments)
        {
            if (IsCancelRequested())
            {
                return;
            }
            results = provisioner.CreateChildApplication(site, child, siteEntry);
            if (IsCancelRequested())
            {
                return;
            }
            // An empty result list writes nothing and skips the extra cancellation check.
            if (results.Count > 0)
            {
                foreach (Setting item in results)
                {
                    log_result(item, StringTable.Get(-1177859043), site.Description + StringTable.Get(-1177854140) + child.Alias);
                }
                if (IsCancelRequested())
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Version-6 site stage, moving progress from 16 to 39. Only a Created result triggers the
    /// follow-up settings; Unchanged, Skipped and failures are just logged.
    /// </summary>
    private void create_legacy_sites(DirectoryProvisioner provisioner, bool update)
    {
        set_progress(16);
        if (mainform.albums.Count > 0)
        {
            algoh_max(mainform.albums.Count);
            // The label shows 1 before any work and is then updated after each job. For three jobs
            // that shows 1, 1, 2, 3.
            set_label(string.Format(StringTable.Get(-1177863576), 1, mainform.albums.Count));
            int done = 0;
            algoh_value(done);
            foreach (JobConfig site in mainform.albums)
            {
                if (IsCancelRequested())
                {
                    return;
                }
                Setting result = provisioner.CreateSite(site, update);
                switch (result.Kind)
                {
                    case ResultStatus.Invalid:
                        log_message(StringTable.Get(-1177858551), site.Description, StringTable.Get(-1177846050), result.Key);
                        break;
                    case ResultStatus.Error:
                        log_message(StringTable.Get(-1177858551), site.Description, StringTable.Get(-1177846050), result.Key);
                        break;
                    case ResultStatus.Unchanged:
                        log_message(StringTable.Get(-1177858551), site.Description, StringTable.Get(-1177873995), StringTable.Get(-1177863599));
                        break;
                    case ResultStatus.Skipped:
                        log_message(StringTable.Get(-1177858551), site.Description, StringTable.Get(-1177873995), result.Key);
                        break;
                    case ResultStatus.Created:
                        log_message(StringTable.Get(-1177858551), site.Description, StringTable.Get(-1177873977), result.Key);
                        // On Created, the result's Value carries the site's DirectoryEntry for
                        // apply_legacy_site.
                        apply_legacy_site(provisioner, site, (DirectoryEntry)result.Value);
                        break;
                }
                done++;
                algoh_value(done);
                set_label(string.Format(StringTable.Get(-1177863576), done, mainform.albums.Count));
            }
        }
        // Reached even with no jobs, so the bar still advances.
        set_progress(39);
    }

    /// <summary>
    /// Version-6 per-document stage, moving progress from 40 to 60. It first ensures the IIS side
    /// through FindAppPool or CreateIisUser under siteid. Then, on a separate check, it creates a
    /// local account when none exists.
    /// </summary>
    private void create_legacy_users(DirectoryProvisioner provisioner)
    {
        if (mainform.files.Count > 0)
        {
            set_progress(40);
            int done = 0;
            algoh_max(mainform.files.Count);
            set_label(string.Format(StringTable.Get(-1177863628), 1, mainform.files.Count));
            foreach (Document doc in mainform.files)
            {
                Setting result = provisioner.FindAppPool(siteid, doc.GetKey());
                if (result.Kind == ResultStatus.NotFound)
                {
                    if (IsCancelRequested())
                    {
                        return;
                    }
                    // The final true is passed on unchanged to CreateIisUser.
                    result = provisioner.CreateIisUser(siteid, doc, true);
                    if (result.Kind == ResultStatus.Created)
                    {
                        log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177873977), StringTable.Get(-1177863663));
                    }
                    else
                    {
                        log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177846050), result.Key);
                    }
                }
                else if (result.Kind == ResultStatus.Exists)
                {
                    log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177863693), StringTable.Get(-1177863697));
                }
                else
                {
                    log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177846050), result.Key);
                }

                // Runs whatever the IIS outcome was, so an account can be created even after the
                // IIS step failed.
                if (AccessHelper.FindAccount(doc.GetKey()).Kind == ResultStatus.NotFound)
                {
                    Setting user = provisioner.CreateUser(doc.GetKey(), doc.Token, StringTable.Get(-1177863729));
                    if (user.Kind == ResultStatus.Created)
                    {
                        log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177863769), StringTable.Get(-1177863787) + doc.GetKey() + StringTable.Get(-1177863824));
                    }
                    else
                    {
                        log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177846050), StringTable.Get(-1177863787) + doc.GetKey() + StringTable.Get(-1177863841));
                    }
                }

                if (IsCancelRequested())
                {
                    return;
                }
                done++;
                set_label(string.Format(StringTable.Get(-1177863628), done, mainform.files.Count));
                algoh_value(done);
            }
            set_progress(60);
        }
    }

    /// <summary>
    /// Version-6 pool stage, moving progress from 10 to 15. It only creates pools that are missing
    /// and reports every other result.
    /// </summary>
    private void create_legacy_app_pools(DirectoryProvisioner provisioner)
    {
        if (mainform.folders.Count > 0)
        {
            set_progress(10);
            int done = 0;
            algoh_max(mainform.folders.Count);
            set_label(string.Format(StringTable.Get(-1177863886), 1, mainform.folders.Count));
            foreach (Timeline pool in mainform.folders)
            {
                Setting result = provisioner.AppPoolExists(pool.Name);
                if (result.Kind == ResultStatus.NotFound)
                {
                    if (IsCancelRequested())
                    {
                        return;
                    }
                    result = provisioner.CreateAppPool(pool);
                    if (result.Kind == ResultStatus.Created)
                    {
                        log_message(StringTable.Get(-1177846964), pool.Name, StringTable.Get(-1177873977), StringTable.Get(-1177850912));
                    }
                    else
                    {
                        log_message(StringTable.Get(-1177846964), pool.Name, StringTable.Get(-1177846050), result.Key);
                    }
                }
                else if (result.Kind == ResultStatus.Exists)
                {
                    log_message(StringTable.Get(-1177846964), pool.Name, StringTable.Get(-1177863693), StringTable.Get(-1177863909));
                }
                else
                {
                    log_message(StringTable.Get(-1177846964), pool.Name, StringTable.Get(-1177846050), result.Key);
                }

                if (IsCancelRequested())
                {
                    return;
                }
                done++;
                set_label(string.Format(StringTable.Get(-1177863886), done, mainform.folders.Count));
                algoh_value(done);
            }
            set_progress(15);
        }
    }

    /// <summary>
    /// Pool stage for version 7 and higher, moving progress from 10 to 15. Pools with index 3 first
    /// get their Notes account created, or its value reset from Caption, and then the pool itself
    /// is created if missing. When create_accounts has run, it has already copied matching account
    /// values into Caption.
    /// </summary>
    private void create_app_pools(IisSiteManager manager)
    {
        if (mainform.folders.Count > 0)
        {
            set_progress(10);
            int done = 0;
            algoh_max(mainform.folders.Count);
            set_label(string.Format(StringTable.Get(-1177863886), 1, mainform.folders.Count));
            foreach (Timeline pool in mainform.folders)
            {
                // Index 3 marks a pool that runs under the account named in Notes. The account is
                // handled before the pool so that it exists when the pool refers to it.
                if (pool.CurrentIndex == 3)
                {
                    if (AccessHelper.FindAccount(pool.Notes).Kind == ResultStatus.Exists)
                    {
                        log_message(StringTable.Get(-1177846964), pool.Name, StringTable.Get(-1177863693), StringTable.Get(-1177864168) + pool.Notes);
                        Setting password = AccessHelper.SetPassword(pool.Notes, pool.Caption);
                        if (password.Kind == ResultStatus.Success)
                        {
                            log_message(StringTable.Get(-1177846964), pool.Name, StringTable.Get(-1177868295), StringTable.Get(-1177868297) + pool.Notes);
                        }
                        else
                        {
                            // An Error result gets the error status; any other non-success result
                            // gets a different StringTable status.
                            log_message(StringTable.Get(-1177846964), pool.Name, password.Kind == ResultStatus.Error ? StringTable.Get(-1177846050) : StringTable.Get(-1177863403), StringTable.Get(-1177868349) + pool.Notes + StringTable.Get(-1177868390) + password.Key);
                        }
                    }
                    else
                    {
                        Setting user = AccessHelper.CreateUser(pool.Notes, pool.Caption, StringTable.Get(-1177868407));
                        if (user.Kind == ResultStatus.Created)
                        {
                            log_message(StringTable.Get(-1177846964), pool.Name, StringTable.Get(-1177863769), StringTable.Get(-1177868425) + pool.Notes);
                        }
                        else
                        {
                            log_message(StringTable.Get(-1177846964), pool.Name, user.Kind == ResultStatus.Error ? StringTable.Get(-1177846050) : StringTable.Get(-1177863403), StringTable.Get(-1177868470) + pool.Notes + StringTable.Get(-1177868390) + user.Key);
                        }
                    }
                }

                Setting result = manager.FindAppPool(pool.Name);
                if (result.Kind == ResultStatus.NotFound)
                {
                    if (IsCancelRequested())
                    {
                        return;
                    }
                    // b_excmime was finalised by the constructor or by Scan_exchange_sites.
                    result = manager.CreateAppPool(pool, b_excmime, pool.Summary);
                    if (result.Kind == ResultStatus.Created)
                    {
                        log_message(StringTable.Get(-1177846964), pool.Name, StringTable.Get(-1177873977), StringTable.Get(-1177850912));
                    }
                    else
                    {
                        log_message(StringTable.Get(-1177846964), pool.Name, StringTable.Get(-1177846050), result.Key);
                    }
                }
                else
                {
                    log_message(StringTable.Get(-1177846964), pool.Name, StringTable.Get(-1177863693), StringTable.Get(-1177863909));
                    // For an existing index-3 pool, the identity is applied again. The 0 is passed
                    // through to ApplyAppPoolIdentity.
                    if (pool.CurrentIndex == 3)
                    {
                        Setting identity = manager.ApplyAppPoolIdentity(pool, 0);
                        log_message(StringTable.Get(-1177846964), pool.Name, identity.Kind == ResultStatus.Error ? StringTable.Get(-1177846050) : StringTable.Get(-1177863403), identity.Key);
                    }
                }

                if (IsCancelRequested())
                {
                    return;
                }
                done++;
                set_label(string.Format(StringTable.Get(-1177863886), done, mainform.folders.Count));
                algoh_value(done);
            }
            set_progress(15);
        }
    }

    /// <summary>
    /// Account stage, moving progress from 1 to 10. It creates each missing pagesA account, or
    /// resets an existing one only when b_dl is set. It copies new account values to the matching
    /// job and child and to index-3 pools, and adds accounts to wwwdir when it is set.
    /// </summary>
    private void create_accounts()
    {
        set_progress(1);
        if (mainform.pagesA.Count > 0)
        {
            int done = 0;
            algoh_max(mainform.pagesA.Count);
            set_label(string.Format(StringTable.Get(-1177868504), 1, mainform.pagesA.Count));
            // Reused for every account; Matches reads the current mapping field.
            MappingContext context = new MappingContext();
            foreach (AccountInfo account in mainform.pagesA)
            {
                context.mapping = account;
                if (IsCancelRequested())
                {
                    return;
                }
                if (AccessHelper.FindAccount(account.Name).Kind == ResultStatus.Exists)
                {
                    log_message(StringTable.Get(-1177856216), account.Name, StringTable.Get(-1177863693), StringTable.Get(-1177868523));
                    // Without b_dl an existing account is only reported, not changed.
                    if (!b_dl)
                    {
                        log_message(StringTable.Get(-1177856216), account.Name, StringTable.Get(-1177863693), StringTable.Get(-1177868572));
                    }
                    else if (AccessHelper.SetPassword(account.Name, account.Address).Kind == ResultStatus.Success)
                    {
                        log_message(StringTable.Get(-1177856216), account.Name, StringTable.Get(-1177863693), StringTable.Get(-1177868602));
                    }
                    else
                    {
                        log_message(StringTable.Get(-1177856216), account.Name, StringTable.Get(-1177846050), StringTable.Get(-1177868664));
                    }
                }
                else
                {
                    if (IsCancelRequested())
                    {
                        return;
                    }
                    // The third argument is a fixed StringTable value passed to CreateAccount.
                    if (AccessHelper.CreateAccount(account.Name, account.Address, StringTable.Get(-1177868699)).Kind == ResultStatus.Created)
                    {
                        log_message(StringTable.Get(-1177856216), account.Name, StringTable.Get(-1177862957), StringTable.Get(-1177868739));
                        // Only a newly created account is pushed into a job. The job whose GetName
                        // equals the account name, ignoring case, gets the value as its label.
                        JobConfig site = mainform.albums.Find(context.Matches);
                        if (site != null)
                        {
                            site.SetLabel(account.Address);
                            // The child is only searched within that job's attachments. When the
                            // job is not found, no child is updated either.
                            ProjectConfig child = site.Attachments.Find(context.Matches);
                            if (child != null)
                            {
                                child.SetSecondaryValue(account.Address);
                            }
                        }
                    }
                    else
                    {
                        log_message(StringTable.Get(-1177856216), account.Name, StringTable.Get(-1177846050), StringTable.Get(-1177868786));
                    }
                }

                // Runs for new and existing accounts alike, so create_app_pools later uses the
                // current value for every index-3 pool whose Notes names this account.
                foreach (Timeline pool in mainform.folders)
                {
                    if (pool.CurrentIndex == 3 && pool.Notes.Equals(account.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        pool.Caption = account.Address;
                    }
                }

                if (!string.IsNullOrEmpty(wwwdir))
                {
                    if (IsCancelRequested())
                    {
                        return;
                    }
                    // AddToGroup can return Success, Error or something else; each has its own log
                    // status.
                    Setting membership = AccessHelper.AddToGroup(wwwdir, account.Name);
                    if (membership.Kind == ResultStatus.Success)
                    {
                        log_message(StringTable.Get(-1177856216), account.Name, StringTable.Get(-1177861652), StringTable.Get(-1177868838) + wwwdir);
                    }
                    else if (membership.Kind == ResultStatus.Error)
                    {
                        log_message(StringTable.Get(-1177856216), account.Name, StringTable.Get(-1177846050), StringTable.Get(-1177868893) + wwwdir);
                    }
                    else
                    {
                        log_message(StringTable.Get(-1177856216), account.Name, StringTable.Get(-1177868937), StringTable.Get(-1177868956) + account.Name + StringTable.Get(-1177868987) + wwwdir);
                    }
                }

                done++;
                set_label(string.Format(StringTable.Get(-1177868504), done, mainform.pagesA.Count));
                algoh_value(done);
            }
        }
        set_progress(10);
    }

    /// <summary>
    /// Site stage for version 7 and higher, moving progress from 26 to 39. It creates or updates
    /// each job's site; only a Created result triggers apply_site.
    /// </summary>
    private void create_sites(IisSiteManager manager, bool update)
    {
        set_progress(26);
        if (mainform.albums.Count > 0)
        {
            algoh_max(mainform.albums.Count);
            set_label(string.Format(StringTable.Get(-1177863576), 1, mainform.albums.Count));
            int done = 0;
            algoh_value(done);
            foreach (JobConfig site in mainform.albums)
            {
                if (IsCancelRequested())
                {
                    return;
                }
                // The b_ca field is passed directly; the caller passes the same value as update.
                Setting result = manager.CreateOrUpdateSite(site, b_ca);
                switch (result.Kind)
                {
                    case ResultStatus.Invalid:
                        log_message(StringTable.Get(-1177858551), site.Description, StringTable.Get(-1177846050), result.Key);
                        break;
                    case ResultStatus.Error:
                        log_message(StringTable.Get(-1177858551), site.Description, StringTable.Get(-1177846050), result.Key);
                        break;
                    case ResultStatus.Unchanged:
                        log_message(StringTable.Get(-1177858551), site.Description, StringTable.Get(-1177873995), StringTable.Get(-1177863599));
                        break;
                    case ResultStatus.Skipped:
                        log_message(StringTable.Get(-1177858551), site.Description, StringTable.Get(-1177873995), result.Key);
                        break;
                    case ResultStatus.NotFound:
                        log_message(StringTable.Get(-1177858551), site.Description, StringTable.Get(-1177874013), result.Key);
                        break;
                    case ResultStatus.Created:
                        log_message(StringTable.Get(-1177858551), site.Description, StringTable.Get(-1177873977), result.Key);
                        apply_site(manager, site);
                        break;
                }
                done++;
                algoh_value(done);
                set_label(string.Format(StringTable.Get(-1177863576), done, mainform.albums.Count));
            }
        }
        set_progress(39);
    }

    /// <summary>
    /// Applies a created site's settings in a fixed order: certificates, general settings, access
    /// rules, request limits, HTTP errors, directory browsing, default documents, then child
    /// applications. It checks for cancellation before each step, so a stop leaves the later steps
    /// unapplied.
    /// </summary>
    private void apply_site(IisSiteManager manager, JobConfig site)
    {
        if (IsCancelRequested())
        {
            return;
        }
        Setting result = manager.EnsureCertificateBindings(site);
        log_result(result, StringTable.Get(-1177853400), site.Description);

        if (IsCancelRequested())
        {
            return;
        }
        List<Setting> results = manager.ApplyAllSiteSettings(site);
        foreach (Setting item in results)
        {
            log_result(item, StringTable.Get(-1177863550), site.Description);
        }

        if (IsCancelRequested())
        {
            return;
        }
        // The null second argument is passed on unchanged here and in the calls that follow.
        result = manager.ApplyAccessRuleList(site, null);
        log_result(result, StringTable.Get(-1177869055), site.Description);

        if (IsCancelRequested())
        {
            return;
        }
        result = manager.ApplyRequestLimits(site, null);
        log_result(result, StringTable.Get(-1177869065), site.Description);

        if (IsCancelRequested())
        {
            return;
        }
        result = manager.ApplyHttpErrorSettings(site, null);
        log_result(result, StringTable.Get(-1177853607), site.Description);

        if (IsCancelRequested())
        {
            return;
        }
        result = manager.ApplyDirectoryBrowseSettings(site, null);
        log_result(result, StringTable.Get(-1177849940), site.Description);

        if (IsCancelRequested())
        {
            return;
        }
        result = manager.ApplyDefaultDocuments(site, null);
        log_result(result, StringTable.Get(-1177850072), site.Description);

        if (IsCancelRequested())
        {
            return;
        }
        // Child applications come last, so they are built on a site whose own settings are already
        // in place.
        result = create_child_applications(manager, site);
        log_result(result, StringTable.Get(-1177859043), site.Description);
    }

    /// <summary>
    /// Orders children by Location with String.CompareTo. A path sorts before any longer path that
    /// starts with it, for example /app before /app/sub, so a parent is handled before the
    /// applications nested under it.
    /// </summary>
    private int compare_by_location(ProjectConfig left, ProjectConfig right)
    {
        return left.Location.CompareTo(right.Location);
    }

    /// <summary>
    /// Creates physical folders under the job's Label for each segment of the child's path. A
    /// segment is skipped when IIS already has a virtual directory at that path, when the folder
    /// exists, or when the child has the excluded DefaultName.
    /// </summary>
    private void ensure_application_folders(JobConfig site, ProjectConfig child)
    {
        string basePath = site.Label;
        string suffix = child.GetSuffixAfterMarker();
        // Nothing happens when the suffix is empty or equals the alias, ignoring case.
        if (!string.IsNullOrEmpty(suffix) && !suffix.Equals(child.Alias, StringComparison.OrdinalIgnoreCase))
        {
            string[] parts = suffix.Split(new char[] { '/' });
            if (parts.Length > 0)
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    Site iisSite = serverManager.Sites[site.Description];
                    string path = string.Empty;
                    // Builds the path step by step. Segments "x" and "y" give separator+"x", then
                    // separator+"x"+separator+"y", each appended to basePath.
                    for (int i = 0; i < parts.Length; i++)
                    {
                        string part = parts[i].Replace(StringTable.Get(-1177854140), string.Empty);
                        path = path + StringTable.Get(-1177854140) + part;
                        // If no application sits at the partial path, the application keyed by the
                        // bare separator is searched for the virtual directory instead.
                        Microsoft.Web.Administration.Application application = iisSite.Applications[path];
                        if (application == null)
                        {
                            application = iisSite.Applications[StringTable.Get(-1177854140)];
                        }
                        bool exists = false;
                        if (application != null)
                        {
                            VirtualDirectory directory = application.VirtualDirectories[path];
                            exists = directory != null;
                        }
                        if (!exists && !Directory.Exists(basePath + path) && child.DefaultName != StringTable.Get(-1177850402))
                        {
                            Directory.CreateDirectory(basePath + path);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns NotRun only when the result is never reached. Success means the loop ran to the end
    /// or stopped on cancellation; individual child results are only logged. Any exception turns
    /// the result into Error with the exception attached.
    /// </summary>
    private Setting create_child_applications(IisSiteManager manager, JobConfig site)
    {
        Setting result = new Setting(ResultStatus.NotRun, string.Empty, null, string.Empty);
        try
        {
            // A separate list lets sorting leave site.Attachments in its own order.
            List<ProjectConfig> children = new List<ProjectConfig>();
            foreach (ProjectConfig child in site.Attachments)
            {
                children.Add(child);
            }
            children.Sort(compare_by_location);

            // All folders are created before any child configuration is applied, so a nested
            // child's parent folder already exists.
            foreach (ProjectConfig child in children)
            {
                ensure_application_folders(site, child);
            }

            foreach (ProjectConfig child in children)
            {
                if (IsCancelRequested())
                {
                    break;
                }
                // Children with the excluded DefaultName get folders skipped above and no
                // configuration here.
                if (child.DefaultName != StringTable.Get(-1177850402))
                {
                    List<Setting> results = manager.ApplySiteConfiguration(site, child);
                    foreach (Setting item in results)
                    {
                        log_result(item, item.Note, site.Description + StringTable.Get(-1177854140) + child.Alias);
                    }
                    result = manager.EnableLogSections(site, child);
                    log_result(result, StringTable.Get(-1177869104), site.Description + StringTable.Get(-1177854140) + child.Alias);
                }
            }
            // Overwrites the object returned by the last EnableLogSections call, so its own kind
            // is replaced.
            result.Kind = ResultStatus.Success;
            result.Key = StringTable.Get(-1177859058);
        }
        catch (Exception ex)
        {
            // The full exception goes to the file log; the grid gets only the message through the
            // caller's log_result.
            result.Kind = ResultStatus.Error;
            result.Key = ex.Message;
            result.Value = ex;
            logger.Log(string.Format(StringTable.Get(-1177869126), site.Description, ex.ToString()), StringTable.Get(-1177856493));
        }
        return result;
    }

    /// <summary>
    /// Collects the project settings named by documents whose Author equals the excluded value.
    /// Titles are matched ignoring case. A project appears once per matching document, so duplicate
    /// descriptions add it again.
    /// </summary>
    private List<ProjectSettings> collect_projects()
    {
        List<ProjectSettings> projects = new List<ProjectSettings>();
        foreach (Document doc in mainform.files)
        {
            if (doc.Author.Equals(StringTable.Get(-1177872677)))
            {
                string title = doc.Description;
                ProjectSettings project = mainform.Records.Projects.Find(p => p.ProjectTitle.Equals(title, StringComparison.OrdinalIgnoreCase));
                if (project != null)
                {
                    projects.Add(project);
                }
            }
        }
        return projects;
    }

    /// <summary>
    /// Applies saved project settings to sites that exist, moving progress from 21 to 23. It runs
    /// only when a document list exists, and reads the projects through collect_projects.
    /// </summary>
    private void apply_project_settings(IisSiteManager manager)
    {
        set_progress(21);
        if (mainform.files.Count > 0)
        {
            List<ProjectSettings> projects = collect_projects();
            algoh_max(projects.Count);
            int index = 1;
            foreach (ProjectSettings project in projects)
            {
                Setting result = manager.FindSite(project.ProjectTitle);
                switch (result.Kind)
                {
                    case ResultStatus.Exists:
                        // Settings are applied when treeShowCheck is checked or the project was
                        // marked loaded. create_missing_sites marks every site it created, so a
                        // new site always gets its settings.
                        if (mainform.treeShowCheck.Checked || project.IsLoaded)
                        {
                            List<Setting> results = new List<Setting>();
                            result = manager.ApplyAllSettings(project, results);
                            foreach (Setting item in results)
                            {
                                log_result(item, StringTable.Get(-1177869171), project.ProjectTitle);
                            }
                            // The overall result is logged in addition to the per-setting rows
                            // above. Result kinds other than the three handled write nothing.
                            if (result.Kind == ResultStatus.Success)
                            {
                                log_message(StringTable.Get(-1177869171), project.ProjectTitle, StringTable.Get(-1177869186), StringTable.Get(-1177869205));
                            }
                            else if (result.Kind == ResultStatus.NotFound)
                            {
                                log_message(StringTable.Get(-1177869171), project.ProjectTitle, StringTable.Get(-1177869186), StringTable.Get(-1177869241));
                            }
                            else if (result.Kind == ResultStatus.Error)
                            {
                                log_message(StringTable.Get(-1177869171), project.ProjectTitle, StringTable.Get(-1177846050), StringTable.Get(-1177869302) + result.Key);
                            }
                        }
                        break;
                    case ResultStatus.Error:
                        log_message(StringTable.Get(-1177869171), project.ProjectTitle, StringTable.Get(-1177846050), StringTable.Get(-1177869332) + result.Key);
                        break;
                    case ResultStatus.NotFound:
                        log_message(StringTable.Get(-1177869171), project.ProjectTitle, StringTable.Get(-1177869371), StringTable.Get(-1177869387));
                        break;
                }
                algoh_value(index++);
            }
        }
        set_progress(23);
    }

    /// <summary>
    /// Runs RunCommand for each pagesC account, moving progress from 24 to 26. There is no
    /// cancellation check. An exception ends the loop, is logged, and the progress still reaches
    /// 26.
    /// </summary>
    private void create_local_users(IisSiteManager manager)
    {
        set_progress(24);
        try
        {
            if (mainform.pagesC.Count > 0)
            {
                algoh_max(mainform.pagesC.Count);
                int index = 1;
                foreach (AccountInfo account in mainform.pagesC)
                {
                    Setting result = manager.RunCommand(account.Name, account.Address, StringTable.Get(-1177869430));
                    log_result(result, StringTable.Get(-1177869494), account.Name);
                    algoh_value(index++);
                }
            }
        }
        catch (Exception ex)
        {
            log_message(StringTable.Get(-1177869171), StringTable.Get(-1177869515), StringTable.Get(-1177846050), StringTable.Get(-1177869532) + ex.ToString());
        }
        set_progress(26);
    }

    /// <summary>
    /// Creates sites for projects that IIS does not have yet, moving progress from 16 to 20. It
    /// runs before apply_project_settings in startworkexchange.
    /// </summary>
    private void create_missing_sites(IisSiteManager manager)
    {
        set_progress(16);
        if (mainform.files.Count > 0)
        {
            List<ProjectSettings> projects = collect_projects();
            algoh_max(projects.Count);
            int index = 1;
            foreach (ProjectSettings project in projects)
            {
                Setting result = manager.FindSite(project.ProjectTitle);
                switch (result.Kind)
                {
                    case ResultStatus.Exists:
                        log_message(StringTable.Get(-1177869171), project.ProjectTitle, StringTable.Get(-1177863693), StringTable.Get(-1177869565));
                        break;
                    case ResultStatus.Error:
                        log_message(StringTable.Get(-1177869171), project.ProjectTitle, StringTable.Get(-1177846050), StringTable.Get(-1177869597) + result.Key);
                        break;
                    case ResultStatus.NotFound:
                        // Marks the project so apply_project_settings configures it even when
                        // treeShowCheck is off.
                        project.IsLoaded = true;
                        // The project's folder is created first unless its description equals the
                        // excluded value.
                        if (!project.ProjectDescription.Equals(StringTable.Get(-1177872677), StringComparison.OrdinalIgnoreCase))
                        {
                            ensure_directory(project.ProjectDescription);
                        }
                        log_message(StringTable.Get(-1177869171), project.ProjectTitle, StringTable.Get(-1177862957), StringTable.Get(-1177869629) + project.ProjectDescription);
                        result = manager.CreateSite(project);
                        if (result.Kind == ResultStatus.Created)
                        {
                            log_message(StringTable.Get(-1177869171), project.ProjectTitle, StringTable.Get(-1177863769), StringTable.Get(-1177858274));
                        }
                        else if (result.Kind == ResultStatus.Unchanged)
                        {
                            log_message(StringTable.Get(-1177869171), project.ProjectTitle, StringTable.Get(-1177869653), StringTable.Get(-1177869667));
                        }
                        else if (result.Kind == ResultStatus.Error)
                        {
                            log_message(StringTable.Get(-1177869171), project.ProjectTitle, StringTable.Get(-1177846050), StringTable.Get(-1177869701) + result.Key);
                        }
                        break;
                }
                algoh_value(index++);
            }
        }
        set_progress(20);
    }

    /// <summary>
    /// Virtual-directory stage for version 7 and higher, moving progress from 40 to 60. It creates
    /// a directory for each document whose Author is not the excluded value, or resets an existing
    /// one's account value when b_dl is set. It also creates the account when it is missing and
    /// b_awo is clear.
    /// </summary>
    private void create_virtual_directories(IisSiteManager manager)
    {
        if (mainform.files.Count > 0)
        {
            set_progress(40);
            int done = 0;
            algoh_max(mainform.files.Count);
            set_label(string.Format(StringTable.Get(-1177863628), 1, mainform.files.Count));
            foreach (Document doc in mainform.files)
            {
                // Skipped documents neither check for cancellation nor advance the counter, so the
                // bar can stop short of the maximum set from files.Count.
                if (!doc.Author.Equals(StringTable.Get(-1177872677), StringComparison.OrdinalIgnoreCase))
                {
                    Setting result = manager.FindVirtualDirectory(siteid, doc.GetKey());
                    if (result.Kind == ResultStatus.NotFound)
                    {
                        if (IsCancelRequested())
                        {
                            return;
                        }
                        result = manager.CreateVirtualDirectoryWithConfig(siteid, doc, true);
                        if (result.Kind == ResultStatus.Created)
                        {
                            log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177873977), StringTable.Get(-1177863663));
                        }
                        else
                        {
                            string state = StringTable.Get(-1177846050);
                            // A Warning result is logged with the warning status, and any other
                            // failure with the error status.
                            if (result.Kind == ResultStatus.Warning)
                            {
                                state = StringTable.Get(-1177869025);
                            }
                            log_message(StringTable.Get(-1177854021), doc.GetKey(), state, result.Key);
                        }
                    }
                    else
                    {
                        log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177863693), StringTable.Get(-1177863697));
                        if (b_dl)
                        {
                            result = AccessHelper.SetPassword(doc.GetKey(), doc.Token);
                            if (result.Kind == ResultStatus.Success)
                            {
                                log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177869186), StringTable.Get(-1177869732));
                            }
                            else
                            {
                                log_message(StringTable.Get(-1177854021), doc.GetKey(), result.Kind == ResultStatus.Error ? StringTable.Get(-1177846050) : StringTable.Get(-1177863403), StringTable.Get(-1177869781));
                            }
                        }
                    }

                    // Checks the account separately from the directory outcome, so a missing
                    // account is created even when the directory already existed.
                    if (!b_awo && AccessHelper.FindAccount(doc.GetKey()).Kind == ResultStatus.NotFound)
                    {
                        Setting user = manager.RunCommand(doc.GetKey(), doc.Token, StringTable.Get(-1177863729));
                        if (user.Kind == ResultStatus.Created)
                        {
                            log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177863769), StringTable.Get(-1177863787) + doc.GetKey() + StringTable.Get(-1177863824));
                        }
                        else
                        {
                            log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177846050), StringTable.Get(-1177863787) + doc.GetKey() + StringTable.Get(-1177863841));
                        }
                    }

                    if (IsCancelRequested())
                    {
                        return;
                    }
                    done++;
                    set_label(string.Format(StringTable.Get(-1177863628), done, mainform.files.Count));
                    algoh_value(done);
                }
            }
            set_progress(60);
        }
    }

    /// <summary>
    /// Puts every document account into the iispath group, moving progress from 62 to 70. The
    /// caller passes exactly one of manager or provisioner, and the non-null one does both the
    /// account creation and the membership call.
    /// </summary>
    private void add_users_to_group(IisSiteManager manager, DirectoryProvisioner provisioner)
    {
        if (mainform.files.Count > 0)
        {
            set_progress(62);
            // With no group selected, the stage only moves the progress bar.
            if (iispath != string.Empty)
            {
                foreach (Document doc in mainform.files)
                {
                    if (IsCancelRequested())
                    {
                        return;
                    }
                    // A missing account is created first, so the membership call has an account to
                    // add.
                    if (AccessHelper.FindAccount(doc.GetKey()).Kind != ResultStatus.Exists)
                    {
                        if (provisioner != null)
                        {
                            provisioner.CreateUser(doc.GetKey(), doc.Token, StringTable.Get(-1177863729));
                        }
                        else
                        {
                            manager.RunCommand(doc.GetKey(), doc.Token, StringTable.Get(-1177863729));
                        }
                    }

                    ResultStatus status;
                    // manager is tested first for membership, and provisioner for creation; either
                    // way the caller's non-null object is used.
                    if (manager != null)
                    {
                        status = manager.RunSiteCommand(iispath, doc.GetKey()).Kind;
                    }
                    else
                    {
                        status = provisioner.AddMemberToGroup(iispath, doc.GetKey()).Kind;
                    }

                    if (status == ResultStatus.Success)
                    {
                        log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177861652), StringTable.Get(-1177869819) + iispath);
                    }
                    else
                    {
                        log_message(StringTable.Get(-1177854021), doc.GetKey(), StringTable.Get(-1177846050), StringTable.Get(-1177869850) + iispath);
                    }
                }
                if (IsCancelRequested())
                {
                    return;
                }
            }
            set_progress(70);
        }
    }

    /// <summary>
    /// Group stage, moving progress from 81 to 90. It creates each missing group in mainform.tracks
    /// and fills it with its session users, creating users that do not exist. Existing groups are
    /// filled only when b_srccheck is set.
    /// </summary>
    private void create_groups(IisSiteManager manager, DirectoryProvisioner provisioner)
    {
        if (mainform.tracks.Count > 0)
        {
            set_progress(81);
            int done = 0;
            algoh_max(mainform.tracks.Count);
            set_label(string.Format(StringTable.Get(-1177869895), 1, mainform.tracks.Count));
            foreach (SiteGroup group in mainform.tracks)
            {
                if (IsCancelRequested())
                {
                    return;
                }
                // Membership below depends on this result kind, which the creation call may
                // replace.
                Setting result = AccessHelper.FindGroup(group.GroupName);
                if (result.Kind == ResultStatus.Exists)
                {
                    log_message(StringTable.Get(-1177856221), group.GroupName, StringTable.Get(-1177863693), StringTable.Get(-1177869917));
                }
                else
                {
                    // As in add_users_to_group, exactly one of manager and provisioner is expected
                    // to be non-null.
                    if (manager != null)
                    {
                        result = manager.CreateGroup(group.GroupName);
                    }
                    else
                    {
                        result = provisioner.CreateGroup(group.GroupName);
                    }
                    if (result.Kind == ResultStatus.Created)
                    {
                        log_message(StringTable.Get(-1177856221), group.GroupName, StringTable.Get(-1177862957), StringTable.Get(-1177869955));
                    }
                }

                if (IsCancelRequested())
                {
                    return;
                }

                // Members are added when the group was just created, or when it already existed
                // and b_srccheck is set. An existing group without b_srccheck, or a creation that
                // returned neither Created nor Error, gets only the final status row.
                if (result.Kind == ResultStatus.Error)
                {
                    log_message(StringTable.Get(-1177856221), group.GroupName, StringTable.Get(-1177846050), StringTable.Get(-1177870187) + result.Key);
                }
                else if ((result.Kind == ResultStatus.Exists && b_srccheck) || result.Kind == ResultStatus.Created)
                {
                    // A missing user is created before the membership call. The user-creation
                    // result itself is not logged.
                    foreach (SessionKey member in group.Sessions)
                    {
                        if (IsCancelRequested())
                        {
                            return;
                        }
                        if (AccessHelper.FindAccount(member.UserName).Kind != ResultStatus.Exists)
                        {
                            if (manager != null)
                            {
                                manager.RunCommand(member.UserName, member.Token, StringTable.Get(-1177870007));
                            }
                            else
                            {
                                provisioner.CreateUser(member.UserName, member.Token, StringTable.Get(-1177870007));
                            }
                        }

                        ResultStatus status;
                        if (manager != null)
                        {
                            status = manager.RunSiteCommand(group.GroupName, member.UserName).Kind;
                        }
                        else
                        {
                            status = provisioner.AddMemberToGroup(group.GroupName, member.UserName).Kind;
                        }

                        if (status == ResultStatus.Success)
                        {
                            log_message(StringTable.Get(-1177870049), group.GroupName, StringTable.Get(-1177861652), StringTable.Get(-1177863787) + member.UserName + StringTable.Get(-1177870080));
                        }
                        else
                        {
                            log_message(StringTable.Get(-1177870049), group.GroupName, StringTable.Get(-1177846050), StringTable.Get(-1177863787) + member.UserName + StringTable.Get(-1177870111));
                        }
                    }
                }
                else
                {
                    log_message(StringTable.Get(-1177856221), group.GroupName, StringTable.Get(-1177863403), StringTable.Get(-1177870131));
                }

                done++;
                set_label(string.Format(StringTable.Get(-1177869895), done, mainform.tracks.Count));
                algoh_value(done);
            }
            set_progress(90);
        }
    }

    /// <summary>
    /// Grants NTFS rights in three passes. First each document account gets rights on its own
    /// folder. Then job and child folders are collected with the identity to grant. Finally each
    /// collected folder gets its grants, plus, in advanced mode with b_foc, an ACL rewrite of every
    /// folder in checksourcedir.
    /// </summary>
    private void set_directory_permissions()
    {
        // First entry of every checksourcedir list: a StringTable prefix followed by the trimmed
        // credentials box text.
        string tempsrc = StringTable.Get(-1177870217) + mainform.credentialsBox.Text.Trim();
        // Maps a lower-cased folder path to a comma- or separator-joined list of identity
        // patterns. new_AddFileSecurity later keeps only the ACL rules that match one of them.
        Dictionary<string, string> checksourcedir = new Dictionary<string, string>();
        set_progress(91);

        if (mainform.files.Count > 0)
        {
            int dd = 0;
            algoh_max(mainform.files.Count);
            set_label(String.Format(StringTable.Get(-1177870252), 1, mainform.files.Count));

            foreach (Document acl in mainform.files)
            {
                if (IsCancelRequested())
                {
                    return;
                }

                // A missing folder is created unless the Author is the excluded value. Failures
                // are logged and the grant below is simply skipped.
                if (!Directory.Exists(acl.Author))
                {
                    try
                    {
                        if (!acl.Author.Equals(StringTable.Get(-1177872677)))
                        {
                            Directory.CreateDirectory(acl.Author);
                            log_message(StringTable.Get(-1177870276), acl.GetKey(), StringTable.Get(-1177862957), StringTable.Get(-1177870281) + acl.Author + StringTable.Get(-1177847041));
                        }
                    }
                    catch (Exception ex)
                    {
                        log_message(StringTable.Get(-1177870276), acl.GetKey(), StringTable.Get(-1177846050), StringTable.Get(-1177870320) + acl.Author + StringTable.Get(-1177866245) + ex.ToString());
                    }
                }

                if (Directory.Exists(acl.Author))
                {
                    // Starts at the FileSystemRights zero value. ReadAndExecute is used only when
                    // b_rwo is clear.
                    FileSystemRights permissions = new FileSystemRights();

                    if (!b_rwo)
                        permissions = FileSystemRights.ReadAndExecute;

                    try
                    {
                        if (!string.IsNullOrEmpty(acl.GetKey()))
                        {
                            Setting result = AccessHelper.FindAccount(acl.GetKey());
                            if (result.Kind == ResultStatus.Exists)
                            {
                                AccessHelper.GrantAccess(acl.Author, acl.GetKey(), true, permissions);
                                log_message(StringTable.Get(-1177870276), acl.GetKey(), StringTable.Get(-1177866251), StringTable.Get(-1177866257) + acl.Author + StringTable.Get(-1177847041));
                            }
                            else
                            {
                                log_message(StringTable.Get(-1177870276), acl.GetKey(), StringTable.Get(-1177869371), StringTable.Get(-1177866284));
                            }

                            if (b_foc)
                            {
                                string tkey = acl.Author.ToLower();
                                // Repeated documents on the same folder prepend their keys. For u1
                                // then u2 on folder D, the entry becomes tempsrc, separator, u1,
                                // and then u2, separator, tempsrc, separator, u1.
                                if (checksourcedir.ContainsKey(tkey))
                                {
                                    checksourcedir[tkey] = acl.GetKey() + StringTable.Get(-1177854049) + checksourcedir[tkey];
                                }
                                else
                                {
                                    checksourcedir.Add(tkey, tempsrc + StringTable.Get(-1177854049) + acl.GetKey());
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log_message(StringTable.Get(-1177870276), acl.GetKey(), StringTable.Get(-1177846050), StringTable.Get(-1177866328) + acl.Author + StringTable.Get(-1177866245) + ex.ToString());
                    }
                }

                dd++;
                set_label(String.Format(StringTable.Get(-1177870252), dd, mainform.files.Count));
                algoh_value(dd);
            }
        }

        set_progress(95);

        // Keys are lower-cased folder paths; values are the identity to grant on that folder.
        // Empty paths and those AccessHelper.IsSystemDirectory reports are left out.
        Hashtable iissites = new Hashtable();

        foreach (JobConfig site in mainform.albums)
        {
            if (!iissites.ContainsKey(site.Label) && !string.IsNullOrEmpty(site.Label) && !AccessHelper.IsSystemDirectory(site.Label))
            {
                // In advanced mode the granted identity is a StringTable prefix plus the job's new
                // token, the name the pool received in Scan_exchange_sites. Children use their
                // job's token too.
                string nd = StringTable.Get(-1177866337) + site.Token;

                string tkey = site.Label.ToLower();
                if (!iissites.ContainsKey(tkey))
                {
                    // Without advanced mode the folder gets the job's GetName value instead. A
                    // later job with the same folder keeps the first job's identity.
                    iissites.Add(tkey, b_ap ? nd : site.GetName());
                }

                if (checksourcedir.ContainsKey(tkey))
                {
                    // The pool identity is prepended with a comma. For example, an entry holding
                    // tempsrc,u1 becomes nd,tempsrc,u1.
                    checksourcedir[tkey] = nd + ',' + checksourcedir[tkey];
                }
                else
                {
                    checksourcedir.Add(tkey, tempsrc + ',' + nd);
                }
            }

            foreach (ProjectConfig ac in site.Attachments)
            {
                if (!iissites.ContainsKey(ac.Identifier) && !string.IsNullOrEmpty(ac.Identifier) && !AccessHelper.IsSystemDirectory(ac.Identifier))
                {
                    string nd = StringTable.Get(-1177866337) + site.Token;

                    string tkey = ac.Identifier.ToLower();
                    if (!iissites.ContainsKey(tkey))
                    {
                        iissites.Add(tkey, b_ap ? nd : ac.GetPrimaryValue());
                    }

                    if (checksourcedir.ContainsKey(tkey))
                    {
                        checksourcedir[tkey] = nd + ',' + checksourcedir[tkey];
                    }
                    else
                    {
                        checksourcedir.Add(tkey, tempsrc + ',' + nd);
                    }
                }
            }
        }

        // Each collected folder is created if missing, unless it is the excluded value, and then
        // granted according to the mode.
        foreach (string astr in iissites.Keys)
        {
            string nd = (string)iissites[astr];
            if (IsCancelRequested())
            {
                return;
            }

            if (!Directory.Exists(astr))
            {
                try
                {
                    if (!astr.Equals(StringTable.Get(-1177872677)))
                        Directory.CreateDirectory(astr);
                }
                catch (Exception ex)
                {
                    log_message(StringTable.Get(-1177870276), nd, StringTable.Get(-1177846050), StringTable.Get(-1177870320) + astr + StringTable.Get(-1177866245) + ex.ToString());
                }
            }

            if (Directory.Exists(astr))
            {
                // Advanced mode grants only the pool identity. The rights are ReadAndExecute
                // unless b_db is set, which leaves the zero value.
                if (b_ap)
                {
                    FileSystemRights permissions = new FileSystemRights();
                    if (!b_db)
                        permissions = FileSystemRights.ReadAndExecute;

                    try
                    {
                        if (!string.IsNullOrEmpty(nd))
                        {
                            AccessHelper.GrantAccess(astr, nd, true, permissions);
                            log_message(StringTable.Get(-1177870276), nd, StringTable.Get(-1177866251), StringTable.Get(-1177866366) + astr + StringTable.Get(-1177847041));
                        }
                    }
                    catch (Exception ex)
                    {
                        log_message(StringTable.Get(-1177870276), nd, StringTable.Get(-1177846050), StringTable.Get(-1177866398) + astr + StringTable.Get(-1177866245) + ex.ToString());
                    }

                    // This sits inside the per-folder loop, so every checksourcedir entry is
                    // rewritten once for each collected folder that exists.
                    if (b_foc && checksourcedir.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> kvp in checksourcedir)
                        {
                            if (Directory.Exists(kvp.Key))
                            {
                                try
                                {
                                    string result = new_AddFileSecurity(kvp.Key, kvp.Value);
                                    log_message(StringTable.Get(-1177870276), StringTable.Get(-1177866428), StringTable.Get(-1177866251), StringTable.Get(-1177866445) + kvp.Key + StringTable.Get(-1177852652) + kvp.Value + StringTable.Get(-1177870504) + result);
                                }
                                catch (Exception ex)
                                {
                                    log_message(StringTable.Get(-1177870276), StringTable.Get(-1177866428), StringTable.Get(-1177846050), StringTable.Get(-1177866445) + kvp.Key + StringTable.Get(-1177852652) + kvp.Value + StringTable.Get(-1177870504) + ex.ToString());
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Non-advanced mode grants the job's identity, using b_mws, and then a fixed
                    // StringTable account, using b_os. Each grant is ReadAndExecute when its flag
                    // is clear.
                    FileSystemRights permissions = new FileSystemRights();

                    if (!b_mws)
                        permissions = FileSystemRights.ReadAndExecute;

                    try
                    {
                        if (!string.IsNullOrEmpty(nd))
                        {
                            AccessHelper.GrantAccess(astr, nd, true, permissions);
                            log_message(StringTable.Get(-1177870276), nd, StringTable.Get(-1177866251), StringTable.Get(-1177866257) + astr + StringTable.Get(-1177847041));
                        }
                    }
                    catch (Exception ex)
                    {
                        log_message(StringTable.Get(-1177870276), nd, StringTable.Get(-1177846050), StringTable.Get(-1177866328) + astr + StringTable.Get(-1177866245) + ex.ToString());
                    }

                    permissions = new FileSystemRights();
                    nd = StringTable.Get(-1177856118);

                    if (!b_os)
                        permissions = FileSystemRights.ReadAndExecute;

                    try
                    {
                        AccessHelper.GrantAccess(astr, nd, true, permissions);
                        log_message(StringTable.Get(-1177870276), nd, StringTable.Get(-1177866251), StringTable.Get(-1177866257) + astr + StringTable.Get(-1177847041));
                    }
                    catch (Exception ex)
                    {
                        log_message(StringTable.Get(-1177870276), nd, StringTable.Get(-1177846050), StringTable.Get(-1177866328) + astr + StringTable.Get(-1177866245) + ex.ToString());
                    }
                }
            }

            set_progress(99);
        }
    }

    /// <summary>
    /// Strips a folder's DACL down to the rules whose identity contains one of the given patterns.
    /// The matches are collected first. Inheritance is then cut off and every remaining identity is
    /// purged before the matches are written back. Any exception reaches the caller, which logs it.
    /// </summary>
    private string new_AddFileSecurity(string fileName, string account)
    {
        string result = StringTable.Get(-1177846924);

        // Splits on comma, semicolon, colon and tab. An empty pattern, from two adjacent
        // separators, is contained in every identity and so keeps all rules.
        string[] temp_pattern_array = account.Split(new char[] { ',', ';', ':', '\t' });

        if(temp_pattern_array.Count() == 0)
        {
            return StringTable.Get(-1177866469);
        }

        DirectoryInfo currentInfo = new DirectoryInfo(fileName);

        // Retrieve the current security configuration for the directory.
        DirectorySecurity currentAC = currentInfo.GetAccessControl(AccessControlSections.All);

        // Retrieve the existing authorization rules for the directory.
        AuthorizationRuleCollection acl = currentAC.GetAccessRules(true, true, typeof(NTAccount));

        // Initialize a collection of rules to restore afterwards.
        System.Collections.Generic.List<FileSystemAccessRule> inheritableAccess =
            new System.Collections.Generic.List<FileSystemAccessRule>();

        // Enumerate the current authorization rules. Rules whose identity matches
        // one of the patterns are added to the collection.
        foreach (FileSystemAccessRule access in acl)
        {
            // Matching is a case-insensitive substring test, so a pattern "web" keeps a rule for
            // DOMAIN\webuser.
            string user = access.IdentityReference.Value;
            bool exists = false;

            foreach (string o in temp_pattern_array)
                if (user.ToLower().Contains(o.ToLower()))
                {
                    exists = true;
                    break;
                }

            if (exists) { inheritableAccess.Add(access); }
        }

        // Protect the DACL and remove the inherited rules.
        currentAC.SetAccessRuleProtection(true, false);

        // Purge all remaining rules from the folder ACL.
        acl = currentAC.GetAccessRules(true, true, typeof(NTAccount));
        // Purging by identity removes both allow and deny rules for each identity still listed
        // after the protection change.
        foreach (FileSystemAccessRule k in acl)
        {
            {
                currentAC.PurgeAccessRules(k.IdentityReference);
            }
        }

        // Restore the matching rules.
        foreach (FileSystemAccessRule inherit in inheritableAccess)
        {
            // SetAccessRule writes the rule into the folder's own DACL and replaces earlier rules
            // with the same identity and allow or deny type. If an identity had several such
            // rules, only the last one enumerated remains.
            currentAC.SetAccessRule(inherit);
        }

        // Save the changes to the directory security configuration.
        Directory.SetAccessControl(fileName, currentAC);

        // The result is always the same fixed StringTable value; failures surface only as
        // exceptions.
        return result;
    }

    /// <summary>
    /// Writes one line per record to cfg. It covers pagesA accounts, documents whose Author is not
    /// the excluded value, every group session, and pagesB, pagesC and pagesD accounts. Each line
    /// is a category prefix, the name, a separator and the record's Address or Token value. It also
    /// runs when b_awo skips the other stages.
    /// </summary>
    private void write_ntfsrights()
    {
        StringBuilder sb = new StringBuilder();
        try
        {
            if(mainform.pagesA.Count > 0)
            {
                foreach(AccountInfo r1 in mainform.pagesA)
                {
                    sb.Append(StringTable.Get(-1177873357));
                    sb.Append(r1.Name + StringTable.Get(-1177856513));
                    sb.AppendLine(r1.Address);
                }
            }

            if(mainform.files.Count > 0)
            {
                foreach(Document r1 in mainform.files)
                {
                    if(!r1.Author.Equals(StringTable.Get(-1177872677), StringComparison.OrdinalIgnoreCase))
                    {
                        sb.Append(StringTable.Get(-1177866494));
                        sb.Append(r1.GetKey() + StringTable.Get(-1177856513));
                        sb.AppendLine(r1.Token);
                    }
                }
            }

            if(mainform.tracks.Count > 0)
            {
                foreach(SiteGroup r2 in mainform.tracks)
                {
                    // Group lines use the group name in place of a category prefix.
                    foreach(SessionKey r1 in r2.Sessions)
                    {
                        sb.Append(r2.GroupName + StringTable.Get(-1177856513));
                        sb.Append(r1.UserName + StringTable.Get(-1177856513));
                        sb.AppendLine(r1.Token);
                    }
                }
            }

            if(mainform.pagesB.Count > 0)
            {
                foreach(AccountInfo r1 in mainform.pagesB)
                {
                    sb.Append(StringTable.Get(-1177866508));
                    sb.Append(r1.Name + StringTable.Get(-1177856513));
                    sb.AppendLine(r1.Address);
                }
            }

            if(mainform.pagesC.Count > 0)
            {
                foreach(AccountInfo r1 in mainform.pagesC)
                {
                    sb.Append(StringTable.Get(-1177866535));
                    sb.Append(r1.Name + StringTable.Get(-1177856513));
                    sb.AppendLine(r1.Address);
                }
            }

            if(mainform.pagesD.Count > 0)
            {
                foreach(AccountInfo r1 in mainform.pagesD)
                {
                    sb.Append(StringTable.Get(-1177866559));
                    sb.Append(r1.Name + StringTable.Get(-1177856513));
                    sb.AppendLine(r1.Address);
                }
            }

            // StreamWriter creates or overwrites cfg. Because cfg is fixed per instance, a second
            // run of the same instance replaces the first file.
            using (StreamWriter sw = new StreamWriter(cfg))
            {
                sw.Write(sb.ToString());
                sw.Close();
            }
            log_message(StringTable.Get(-1177861693), StringTable.Get(-1177866578), StringTable.Get(-1177866600), StringTable.Get(-1177866604) + cfg);
        }
        catch(Exception ex)
        {
            log_message(StringTable.Get(-1177861693), StringTable.Get(-1177866578), StringTable.Get(-1177846050), StringTable.Get(-1177866623) + cfg + StringTable.Get(-1177846301) + ex.ToString());
        }
    }

    /// <summary>
    /// Logs the given stage text with the status that log_message watches, so the start button
    /// comes back. It returns true so the chain can end early. The back button stays as it was,
    /// since only finish_run enables it.
    /// </summary>
    private bool stopped_with(string reason)
    {
        if (IsCancelRequested())
        {
            log_message(StringTable.Get(-1177862901), StringTable.Get(-1177862917), StringTable.Get(-1177863459), reason);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Completes a run: fills both bars, re-enables both buttons and sets the stop flag.
    /// IsCancelRequested therefore reports true until the next Start.
    /// </summary>
    private void finish_run()
    {
        set_progress(100);
        algoh_max(100);
        algoh_value(100);
        set_label(StringTable.Get(-1177846924));
        log_message(StringTable.Get(-1177862901), StringTable.Get(-1177862917), StringTable.Get(-1177849881), StringTable.Get(-1177862976));
        set_przind(true);
        set_databaseresetdirdetdel(true);
        lock (syncroot)
        {
            boolIsStop = true;
        }
    }

    /// <summary>
    /// Worker chain for version 7 and higher. Progress moves through the stages as 1-10 accounts,
    /// 10-15 pools, 16-26 project sites, settings and local users, 26-39 sites, 40-60 virtual
    /// directories, 62-70 membership, 81-90 groups and 91-99 permissions. After each group of
    /// stages, stopped_with ends the thread if a cancel was requested.
    /// </summary>
    private void startworkexchange()
    {
        IisSiteManager manager = new IisSiteManager(mainform);
        // Accounts are skipped when b_awo or advanced mode is set; then create_app_pools works
        // with the values already in pool.Caption.
        if (!b_awo && !b_ap)
        {
            create_accounts();
        }
        if (stopped_with(StringTable.Get(-1177863946)))
            return;

        create_app_pools(manager);
        if (stopped_with(StringTable.Get(-1177866648)))
            return;

        // These three stages run without a cancellation check between them.
        create_missing_sites(manager);
        apply_project_settings(manager);
        create_local_users(manager);
        if (stopped_with(StringTable.Get(-1177863980)))
            return;

        create_sites(manager, b_ca);
        if (stopped_with(StringTable.Get(-1177864014)))
            return;

        create_virtual_directories(manager);
        if (stopped_with(StringTable.Get(-1177864043)))
            return;

        // b_awo skips membership, group creation and folder permissions; write_ntfsrights and
        // finish_run still run.
        if (!b_awo)
        {
            add_users_to_group(manager, null);
        }
        if (stopped_with(StringTable.Get(-1177864073)))
            return;

        if (!b_awo)
        {
            create_groups(manager, null);
        }
        if (stopped_with(StringTable.Get(-1177864122)))
            return;

        if (!b_awo)
        {
            set_directory_permissions();
        }
        // Reached only when no stop was seen at the earlier checks, so a stopped run writes no
        // file.
        write_ntfsrights();
        finish_run();
    }

    /// <summary>
    /// Version-6 worker chain. Unlike the version 7 chain it always runs create_accounts and
    /// set_directory_permissions, and it runs pools before sites before per-document users.
    /// </summary>
    private void startworkiis()
    {
        // One provisioner is shared by every stage of this chain. manager stays null, so the
        // shared stages take their provisioner branch.
        DirectoryProvisioner provisioner = new DirectoryProvisioner(StringTable.Get(-1177863930), string.Empty, string.Empty);
        create_accounts();
        if (stopped_with(StringTable.Get(-1177863946)))
            return;

        create_legacy_app_pools(provisioner);
        if (stopped_with(StringTable.Get(-1177863980)))
            return;

        create_legacy_sites(provisioner, b_ca);
        if (stopped_with(StringTable.Get(-1177864014)))
            return;

        create_legacy_users(provisioner);
        if (stopped_with(StringTable.Get(-1177864043)))
            return;

        add_users_to_group(null, provisioner);
        if (stopped_with(StringTable.Get(-1177864073)))
            return;

        create_groups(null, provisioner);
        if (stopped_with(StringTable.Get(-1177864122)))
            return;

        set_directory_permissions();
        write_ntfsrights();
        finish_run();
    }
    #endregion

    private sealed partial class EntryContext
    {
        /// <summary>
        /// Set by Scan_exchange_sites before each lookup so the predicate can be handed to
        /// List.Find.
        /// </summary>
        public JobConfig entry;

        /// <summary>
        /// The pool named as the job's original Token, which Scan_exchange_sites keeps in Location.
        /// </summary>
        public bool MatchesFolder(Timeline pool)
        {
            return pool.Name.Equals(entry.Location, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed partial class ChildContext
    {
        /// <summary>
        /// Kept alongside child, although MatchesChildFolder only reads child.
        /// </summary>
        public EntryContext parent;
        public ProjectConfig child;

        /// <summary>
        /// The pool named as the child's original pool, which Scan_exchange_sites keeps in Region.
        /// </summary>
        public bool MatchesChildFolder(Timeline pool)
        {
            return pool.Name.Equals(child.Region, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed partial class MappingContext
    {
        /// <summary>
        /// Set per account in create_accounts before both Find calls.
        /// </summary>
        public AccountInfo mapping;

        /// <summary>
        /// The site or child whose anonymous user is the account.
        /// </summary>
        public bool Matches(JobConfig site)
        {
            return site.GetName().Equals(mapping.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Child counterpart: matches when the child's primary value equals the account name,
        /// ignoring case.
        /// </summary>
        public bool Matches(ProjectConfig child)
        {
            return child.GetPrimaryValue().Equals(mapping.Name, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Delegate types that let the UI setters re-invoke themselves through Control.Invoke with
    /// matching signatures.
    /// </summary>
    private delegate void IntSetter(int value);
    private delegate void BoolSetter(bool value);
    private delegate void TextSetter(string value);
    private delegate void RowAdder(DateTime eventtime, string grp, string action, string desc, string message);
}
