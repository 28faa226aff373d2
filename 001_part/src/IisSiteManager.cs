/*
 * Drives IIS configuration through Microsoft.Web.Administration and local Windows accounts through
 * System.DirectoryServices.AccountManagement, and reports each step as a Setting whose Kind holds
 * a ResultStatus and whose Key holds a message. FTP site options flow from ProjectSettings through
 * ApplyAllSettings into the private ApplyFtp methods. Web sites, applications, virtual
 * directories, app pools and per-path sections flow from JobConfig, ProjectConfig, Timeline and
 * Document objects. Most apply methods open their own ServerManager and call CommitChanges once at
 * the end, so an exception inside one of them drops only that method's edits; the private helpers
 * that take a ServerManager write into the caller's instance and leave committing to it. Passwords
 * made for FTP accounts are kept in the pagesB, pagesC and pagesD lists of the shared MainForm, so
 * a name seen again gets the password stored for it, and notable changes are written through
 * WriteLog to a daily file logger.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.IO;

public sealed class IisSiteManager {
    /// <summary>
    /// Created once in the constructor and written only through WriteLog, which checks it for null
    /// before each use.
    /// </summary>
    private DailyFileLogger logger;
    /// <summary>
    /// A machine context, so FindUser and CreateGroup search and save accounts and groups of this
    /// computer only.
    /// </summary>
    private PrincipalContext principalContext;
    /// <summary>
    /// Shared form state. The FTP methods read and append to its pagesB, pagesC and pagesD account
    /// lists, and ApplyFtpAuthorization reads the checked state of treeShowCheck, so these methods
    /// depend on the form the caller passed in.
    /// </summary>
    private MainForm mainForm;
    /// <summary>
    /// The form reference is stored without a check; if it is null, the FTP methods that use it
    /// throw inside their own try blocks and return an EXCEPTION result.
    /// </summary>
    public IisSiteManager(MainForm form) {
        this.logger = new DailyFileLogger(StringTable.Get(-1177854349), string.Empty);
        // Built once and reused by every account method, rather than created per call.
        this.principalContext = new PrincipalContext(ContextType.Machine);
        this.mainForm = form;
    }

    /// <summary>
    /// Every message goes to the logger with the same second argument; when no logger exists the
    /// message is dropped without an error.
    /// </summary>
    private void WriteLog(string message) {
        if (this.logger != null) {
            this.logger.Log(message, StringTable.Get(-1177856493));
        }
    }

    /// <summary>
    /// Sets the user name and password on the virtual directory that the separator entry keys
    /// inside the application of the same key, in the FTP site named ProjectTitle. Nothing is
    /// changed, and the result keeps its initial UNEXPECTED_CATCH kind and empty Key, when Revision
    /// is empty or equals the excluded table entry ignoring case. A caller that treats only
    /// OK_CMD_EXECUTED as success therefore sees that skip as a non-success.
    /// </summary>
    private Setting ApplyFtpRootCredentials(ProjectSettings settings) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        try {
            string password = StringTable.Get(-1177854356);
            if (!string.IsNullOrEmpty(settings.Revision) && !settings.Revision.Equals(StringTable.Get(-1177854362), StringComparison.OrdinalIgnoreCase)) {
                // A fresh eight-character password is made first, but it is kept only when pagesD
                // has no account of this name; otherwise the stored Address replaces it, so
                // repeated calls for one name reuse one password.
                password = AccessHelper.GeneratePassword(8);
                // The name lookup ignores case, so 'Ftp1' and 'ftp1' share one entry and one
                // password.
                AccountInfo account = this.mainForm.pagesD.Find((AccountInfo item) => item.Name.Equals(settings.Revision, StringComparison.OrdinalIgnoreCase));
                if (account == null) {
                    AccountInfo newAccount = new AccountInfo();
                    newAccount.Name = settings.Revision;
                    newAccount.Address = password;
                    // The new account joins the shared list before IIS is touched, so it stays
                    // there even if the ServerManager steps below throw.
                    this.mainForm.pagesD.Add(newAccount);
                } else {
                    password = account.Address;
                }
                using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                    // A missing site gives a null here, and the property access on the next line
                    // then throws into the catch, which returns EXCEPTION.
                    Microsoft.Web.Administration.Site site = serverManager.Sites[settings.ProjectTitle];
                    // The same table entry keys both the application and its virtual directory;
                    // this is also the entry that joins site and alias paths elsewhere in this
                    // class.
                    site.Applications[StringTable.Get(-1177854140)].VirtualDirectories[StringTable.Get(-1177854140)].UserName = settings.Revision;
                    site.Applications[StringTable.Get(-1177854140)].VirtualDirectories[StringTable.Get(-1177854140)].Password = password;
                    // The commit is inside the using block; leaving the block without it would
                    // discard both assignments.
                    serverManager.CommitChanges();
                }
                result.Kind = ResultStatus.OK_CMD_EXECUTED;
                result.Key = StringTable.Get(-1177854379);
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            // Only Message goes into Key here; the whole exception goes into Value so the caller
            // can still read its type and stack.
            result.Key = StringTable.Get(-1177854427) + ex.Message;
            result.Value = ex;
        }
        return result;
    }

    /// <summary>
    /// Turns a log-field setting into a LogExtFileFlags value. Two input forms are accepted: names
    /// separated by '|', recognized by a marker entry somewhere in the text, and a decimal bitmask
    /// whose bits are tested one by one against the library flag values held in num through num17.
    /// </summary>
    private Microsoft.Web.Administration.LogExtFileFlags ParseLogFlags(string value) {
        // Date is set before any parsing, so every result contains it; the input '0' yields Date
        // alone.
        Microsoft.Web.Administration.LogExtFileFlags logExtFileFlags = Microsoft.Web.Administration.LogExtFileFlags.Date;
        // These locals hold each flag's number and must stay in step with the dictionary values
        // below; changing one table without the other makes the named and numeric forms disagree.
        int num = 1;
        int num2 = 1048576;
        int num3 = 2;
        int num4 = 4;
        int num5 = 8;
        int num6 = 16;
        int num7 = 32;
        int num8 = 64;
        int num9 = 128;
        int num10 = 256;
        int num11 = 1024;
        int num12 = 2048;
        int num13 = 4096;
        int num14 = 8192;
        int num15 = 16384;
        int num16 = 32768;
        int num17 = 2097152;
        // Maps each accepted field name to the same numbers. Add throws on a repeated key, so each
        // table entry used as a key here must be distinct.
        Dictionary<string, long> dictionary = new Dictionary<string, long>();
        dictionary.Add(StringTable.Get(-1177854464), 1L);
        dictionary.Add(StringTable.Get(-1177854475), 1048576L);
        dictionary.Add(StringTable.Get(-1177854502), 2L);
        dictionary.Add(StringTable.Get(-1177854513), 4L);
        dictionary.Add(StringTable.Get(-1177854552), 8L);
        dictionary.Add(StringTable.Get(-1177854575), 16L);
        dictionary.Add(StringTable.Get(-1177854598), 32L);
        dictionary.Add(StringTable.Get(-1177854617), 64L);
        dictionary.Add(StringTable.Get(-1177854656), 128L);
        dictionary.Add(StringTable.Get(-1177854665), 256L);
        dictionary.Add(StringTable.Get(-1177854689), 1024L);
        dictionary.Add(StringTable.Get(-1177854726), 2048L);
        dictionary.Add(StringTable.Get(-1177854746), 4096L);
        dictionary.Add(StringTable.Get(-1177854784), 8192L);
        dictionary.Add(StringTable.Get(-1177854806), 16384L);
        dictionary.Add(StringTable.Get(-1177854828), 32768L);
        dictionary.Add(StringTable.Get(-1177854849), 2097152L);
        try {
            // The named form is chosen only when the marker text appears anywhere in value,
            // ignoring case; every other input goes to the numeric branch.
            if (value.IndexOf(StringTable.Get(-1177854883), StringComparison.OrdinalIgnoreCase) != -1) {
                string[] array = value.Split(new char[] {
                    '|'
                });
                if (array.Length >= 1) {
                    foreach (string text in array) {
                        // An unknown or misspelled name makes the dictionary indexer throw. The
                        // catch below passes that on, so the caller writes no flags.
                        long num18 = dictionary[text.Trim()];
                        // Bits from each name are OR'ed in, so repeating a name or changing the
                        // order of names gives the same result.
                        logExtFileFlags |= (Microsoft.Web.Administration.LogExtFileFlags)num18;
                    }
                }
                return logExtFileFlags;
            }
            // Convert.ToInt64 throws on a non-numeric or overflowing value, which is passed on
            // too. Example: "1048579" is 1048576+2+1, which gives Host, Time and Date.
            long num19 = Convert.ToInt64(value);
            // Each test needs the whole bit present. Bits with no test, such as 512 or 4194304,
            // are ignored rather than rejected.
            if ((num19 & (long)num) == (long)num) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.Date;
            }
            if ((num19 & (long)num2) == (long)num2) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.Host;
            }
            if ((num19 & (long)num3) == (long)num3) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.Time;
            }
            if ((num19 & (long)num4) == (long)num4) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.ClientIP;
            }
            if ((num19 & (long)num5) == (long)num5) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.UserName;
            }
            if ((num19 & (long)num6) == (long)num6) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.SiteName;
            }
            if ((num19 & (long)num7) == (long)num7) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.ComputerName;
            }
            if ((num19 & (long)num8) == (long)num8) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.ServerIP;
            }
            if ((num19 & (long)num9) == (long)num9) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.Method;
            }
            if ((num19 & (long)num10) == (long)num10) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.UriStem;
            }
            if ((num19 & (long)num11) == (long)num11) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.HttpStatus;
            }
            if ((num19 & (long)num12) == (long)num12) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.Win32Status;
            }
            if ((num19 & (long)num13) == (long)num13) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.BytesSent;
            }
            if ((num19 & (long)num14) == (long)num14) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.BytesRecv;
            }
            if ((num19 & (long)num15) == (long)num15) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.TimeTaken;
            }
            if ((num19 & (long)num16) == (long)num16) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.ServerPort;
            }
            if ((num19 & (long)num17) == (long)num17) {
                logExtFileFlags |= Microsoft.Web.Administration.LogExtFileFlags.HttpSubStatus;
            }
        } catch {
            throw;
        }
        return logExtFileFlags;
    }

    /// <summary>
    /// Applies up to six log options to the log-file child of the FTP server element of the site
    /// named ProjectTitle. Each option is read by key from settings.Components and written only
    /// when the read value is non-empty, while text collects a readable summary for the log line.
    /// All writes share one ServerManager and one CommitChanges, so a bad value in any option makes
    /// the whole call return EXCEPTION with none of the six saved.
    /// </summary>
    private Setting ApplyFtpLogSettings(ProjectSettings settings) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        string text = string.Empty;
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Site site = serverManager.Sites[settings.ProjectTitle];
                Microsoft.Web.Administration.ConfigurationElement childElement = ((Microsoft.Web.Administration.ConfigurationElement)site).GetChildElement(StringTable.Get(-1177854889));
                Microsoft.Web.Administration.ConfigurationElement childElement2 = childElement.GetChildElement(StringTable.Get(-1177854905));
                // GetSetting reads one option by key from the components; an empty result means
                // this option is left as it already is in the configuration.
                string text2 = AccessHelper.GetSetting(StringTable.Get(-1177854923), settings.Components);
                if (text2 != string.Empty) {
                    // True only for a case-insensitive match of one accepted entry; any other
                    // non-empty text writes false rather than leaving the attribute alone.
                    childElement2[StringTable.Get(-1177854941)] = text2.Equals(StringTable.Get(-1177854959), StringComparison.OrdinalIgnoreCase);
                    text = text + StringTable.Get(-1177854967) + text2 + StringTable.Get(-1177854049);
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177854984), settings.Components);
                if (text2 != string.Empty) {
                    // This value is written as text, with no parsing, so any non-empty string is
                    // stored.
                    childElement2[StringTable.Get(-1177854993)] = text2;
                    text = text + StringTable.Get(-1177855009) + text2 + StringTable.Get(-1177854049);
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177855033), settings.Components);
                if (text2 != string.Empty) {
                    // Two spellings count as true here: the first is compared ignoring case, the
                    // second is compared exactly.
                    childElement2[StringTable.Get(-1177855066)] = (text2.Equals(StringTable.Get(-1177855090), StringComparison.OrdinalIgnoreCase) || text2 == StringTable.Get(-1177854959));
                    text = text + StringTable.Get(-1177855111) + text2 + StringTable.Get(-1177854049);
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177855143), settings.Components);
                if (text2 != string.Empty) {
                    // ParseLogFlags rethrows on an unknown name or a non-numeric mask; that throw
                    // skips CommitChanges and lands in the catch below.
                    childElement2[StringTable.Get(-1177855153)] = this.ParseLogFlags(text2);
                    // The summary reads the attribute back after assignment, so it shows the
                    // combined flags, Date included, rather than the raw input.
                    text = text + StringTable.Get(-1177855179) + childElement2[StringTable.Get(-1177855153)].ToString() + StringTable.Get(-1177854049);
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177855204), settings.Components);
                if (text2 != string.Empty) {
                    // The text is parsed as a 16-bit integer and cast straight to
                    // LoggingRolloverPeriod; the number is not compared with the enum's members
                    // here, and text beyond the Int16 range makes Convert throw.
                    childElement2[StringTable.Get(-1177855232)] = (Microsoft.Web.Administration.LoggingRolloverPeriod)Convert.ToInt16(text2);
                    text = text + StringTable.Get(-1177855235) + text2 + StringTable.Get(-1177854049);
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177855262), settings.Components);
                if (text2 != string.Empty) {
                    // Parsed as Int32, so text such as '10MB' throws FormatException and cancels
                    // every change made earlier in this call.
                    childElement2[StringTable.Get(-1177855284)] = Convert.ToInt32(text2);
                    text = text + StringTable.Get(-1177855297) + text2 + StringTable.Get(-1177854049);
                }
                serverManager.CommitChanges();
            }
            // The log line is written only after the commit returned, so a logged summary means
            // the values were saved.
            this.WriteLog(StringTable.Get(-1177855334) + settings.ProjectTitle + StringTable.Get(-1177855347) + text);
            result.Kind = ResultStatus.OK_CMD_EXECUTED;
            result.Key = StringTable.Get(-1177855361);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = StringTable.Get(-1177855407) + ex.Message;
            result.Value = ex;
        }
        return result;
    }

    /// <summary>
    /// Updates two child elements of the FTP server element. First, three policy values are
    /// written, each of which also sets one shared attribute to true; then a flags attribute on a
    /// second element gets bit 2 and bit 4 OR'ed into what is already stored. The first group is
    /// logged before the second group starts, and both groups are committed together at the end, so
    /// the first log line can appear even when the later commit fails.
    /// </summary>
    private Setting ApplyFtpSslSettings(ProjectSettings settings) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        string text = string.Empty;
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Site site = serverManager.Sites[settings.ProjectTitle];
                Microsoft.Web.Administration.ConfigurationElement childElement = ((Microsoft.Web.Administration.ConfigurationElement)site).GetChildElement(StringTable.Get(-1177854889));
                Microsoft.Web.Administration.ConfigurationElement childElement2 = childElement.GetChildElement(StringTable.Get(-1177855419));
                // Each of the three reads is independent; any subset may be present, and absent
                // ones leave their attributes untouched.
                string text2 = AccessHelper.GetSetting(StringTable.Get(-1177855436), settings.Components);
                if (text2 != string.Empty) {
                    childElement2[StringTable.Get(-1177855462)] = text2;
                    childElement2[StringTable.Get(-1177855488)] = true;
                    // Only the length of the value goes into the summary, not the value itself.
                    text = string.Concat(new object[] {
                        text,
                        StringTable.Get(-1177855508),
                        text2.Length,
                        StringTable.Get(-1177854049)
                    });
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177855550), settings.Components);
                if (text2 != string.Empty) {
                    childElement2[StringTable.Get(-1177855564)] = text2;
                    childElement2[StringTable.Get(-1177855488)] = true;
                    text = string.Concat(new object[] {
                        text,
                        StringTable.Get(-1177855578),
                        text2.Length,
                        StringTable.Get(-1177854049)
                    });
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177855624), settings.Components);
                if (text2 != string.Empty) {
                    childElement2[StringTable.Get(-1177855648)] = text2;
                    // Because every branch sets this attribute, it ends true whenever at least one
                    // of the three values is present and is left unchanged when none is.
                    childElement2[StringTable.Get(-1177855488)] = true;
                    text = string.Concat(new object[] {
                        text,
                        StringTable.Get(-1177855672),
                        text2.Length
                    });
                }
                this.WriteLog(StringTable.Get(-1177855334) + settings.ProjectTitle + StringTable.Get(-1177855712) + text);
                // The summary is reset so the second log line lists only the flags written below.
                text = string.Empty;
                childElement2 = childElement.GetChildElement(StringTable.Get(-1177855722));
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177855748), settings.Components);
                if (text2 != string.Empty) {
                    // Bit 2 is added only when the first setting matches one of the two true
                    // spellings; a false or other value leaves the stored flags as they are.
                    int num = 2;
                    bool flag = text2.Equals(StringTable.Get(-1177855781), StringComparison.OrdinalIgnoreCase) || text2 == StringTable.Get(-1177854959);
                    if (flag) {
                        // The current value is converted before the emptiness test. When its text
                        // is empty the new value is just this bit; otherwise the bit is OR'ed in,
                        // e.g. a stored 1 becomes 1|2 = 3.
                        int num2 = Convert.ToInt32(childElement2[StringTable.Get(-1177855786)]);
                        childElement2[StringTable.Get(-1177855786)] = (string.IsNullOrEmpty(childElement2[StringTable.Get(-1177855786)].ToString()) ? num : (num2 | num));
                        text = text + StringTable.Get(-1177855802) + childElement2[StringTable.Get(-1177855786)].ToString() + StringTable.Get(-1177854049);
                    }
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177855834), settings.Components);
                if (text2 != string.Empty) {
                    int num3 = 4;
                    bool flag2 = text2.Equals(StringTable.Get(-1177855781), StringComparison.OrdinalIgnoreCase) || text2 == StringTable.Get(-1177854959);
                    // The test is inverted compared with the block above: bit 4 is added when the
                    // second setting is not a true spelling, e.g. a stored 3 becomes 3|4 = 7, and
                    // a true value adds nothing.
                    if (!flag2) {
                        int num4 = Convert.ToInt32(childElement2[StringTable.Get(-1177855786)]);
                        childElement2[StringTable.Get(-1177855786)] = (string.IsNullOrEmpty(childElement2[StringTable.Get(-1177855786)].ToString()) ? num3 : (num4 | num3));
                        text = text + StringTable.Get(-1177855861) + childElement2[StringTable.Get(-1177855786)].ToString() + StringTable.Get(-1177854049);
                    }
                }
                // One commit covers both child elements; an exception in either group keeps both
                // unsaved.
                serverManager.CommitChanges();
            }
            this.WriteLog(StringTable.Get(-1177855334) + settings.ProjectTitle + StringTable.Get(-1177855887) + text);
            result.Kind = ResultStatus.OK_CMD_EXECUTED;
            result.Key = StringTable.Get(-1177855912);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = StringTable.Get(-1177855937) + ex.Message;
            result.Value = ex;
        }
        return result;
    }

    /// <summary>
    /// Writes two attributes directly on the FTP server element, a boolean from the first key and
    /// an Int32 from the second, then commits and logs once. A non-numeric second value throws
    /// before CommitChanges, so the boolean is not saved either.
    /// </summary>
    private Setting ApplyFtpServerSettings(ProjectSettings settings) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        string text = string.Empty;
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Site site = serverManager.Sites[settings.ProjectTitle];
                Microsoft.Web.Administration.ConfigurationElement childElement = ((Microsoft.Web.Administration.ConfigurationElement)site).GetChildElement(StringTable.Get(-1177854889));
                string text2 = AccessHelper.GetSetting(StringTable.Get(-1177855966), settings.Components);
                if (text2 != string.Empty) {
                    // Either true spelling writes true; any other non-empty text writes false.
                    childElement[StringTable.Get(-1177855992)] = (text2.Equals(StringTable.Get(-1177855781), StringComparison.OrdinalIgnoreCase) || text2 == StringTable.Get(-1177854959));
                    text = text + StringTable.Get(-1177860098) + text2 + StringTable.Get(-1177854049);
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177860123), settings.Components);
                if (text2 != string.Empty) {
                    childElement[StringTable.Get(-1177860137)] = Convert.ToInt32(text2);
                    text = text + StringTable.Get(-1177860157) + text2;
                }
                serverManager.CommitChanges();
            }
            this.WriteLog(StringTable.Get(-1177855334) + settings.ProjectTitle + StringTable.Get(-1177860170) + text);
            result.Kind = ResultStatus.OK_CMD_EXECUTED;
            result.Key = StringTable.Get(-1177860197);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = StringTable.Get(-1177860234) + ex.Message;
            result.Value = ex;
        }
        return result;
    }

    /// <summary>
    /// Writes one boolean and four Int32 values to a connection child of the FTP server element. An
    /// empty read skips its attribute, while a malformed or out-of-range number makes
    /// Convert.ToInt32 throw; since the commit comes last, a single bad value leaves all five
    /// attributes unchanged.
    /// </summary>
    private Setting ApplyFtpConnectionSettings(ProjectSettings settings) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        string text = string.Empty;
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Site site = serverManager.Sites[settings.ProjectTitle];
                Microsoft.Web.Administration.ConfigurationElement childElement = ((Microsoft.Web.Administration.ConfigurationElement)site).GetChildElement(StringTable.Get(-1177854889));
                Microsoft.Web.Administration.ConfigurationElement childElement2 = childElement.GetChildElement(StringTable.Get(-1177860259));
                string text2 = AccessHelper.GetSetting(StringTable.Get(-1177860273), settings.Components);
                if (text2 != string.Empty) {
                    // Example: '120' stores 120; '120s' throws FormatException and the whole call
                    // returns EXCEPTION.
                    childElement2[StringTable.Get(-1177860297)] = Convert.ToInt32(text2);
                    text = text + StringTable.Get(-1177860333) + text2 + StringTable.Get(-1177854049);
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177860356), settings.Components);
                if (text2 != string.Empty) {
                    // Same two true spellings as the other FTP methods: the first compared
                    // ignoring case, the second exactly.
                    childElement2[StringTable.Get(-1177860377)] = (text2.Equals(StringTable.Get(-1177855781), StringComparison.OrdinalIgnoreCase) || text2 == StringTable.Get(-1177854959));
                    text = text + StringTable.Get(-1177860414) + text2 + StringTable.Get(-1177854049);
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177860434), settings.Components);
                if (text2 != string.Empty) {
                    childElement2[StringTable.Get(-1177860461)] = Convert.ToInt32(text2);
                    text = text + StringTable.Get(-1177860488) + text2 + StringTable.Get(-1177854049);
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177860498), settings.Components);
                if (text2 != string.Empty) {
                    childElement2[StringTable.Get(-1177860536)] = Convert.ToInt32(text2);
                    text = text + StringTable.Get(-1177860558) + text2 + StringTable.Get(-1177854049);
                }
                text2 = AccessHelper.GetSetting(StringTable.Get(-1177860579), settings.Components);
                if (text2 != string.Empty) {
                    childElement2[StringTable.Get(-1177860601)] = Convert.ToInt32(text2);
                    text = text + StringTable.Get(-1177860640) + text2 + StringTable.Get(-1177854049);
                }
                // The only commit in this method; a later log line proves the values were saved.
                serverManager.CommitChanges();
            }
            this.WriteLog(StringTable.Get(-1177855334) + settings.ProjectTitle + StringTable.Get(-1177860661) + text);
            result.Kind = ResultStatus.OK_CMD_EXECUTED;
            result.Key = StringTable.Get(-1177860684);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = StringTable.Get(-1177860733) + ex.Message;
            result.Value = ex;
        }
        return result;
    }

    /// <summary>
    /// Sets the isolation mode of the FTP site from an integer setting; for mode 2 it also writes
    /// an account name and password into a child element. The password comes from the shared pagesB
    /// list, or is made and stored there for a name seen for the first time, so later calls reuse
    /// it. When the mode key is empty nothing is changed, yet CommitChanges still runs and the
    /// result is OK_CMD_EXECUTED.
    /// </summary>
    private Setting ApplyFtpUserIsolation(ProjectSettings settings) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Site site = serverManager.Sites[settings.ProjectTitle];
                Microsoft.Web.Administration.ConfigurationElement childElement = ((Microsoft.Web.Administration.ConfigurationElement)site).GetChildElement(StringTable.Get(-1177854889));
                Microsoft.Web.Administration.ConfigurationElement childElement2 = childElement.GetChildElement(StringTable.Get(-1177860754));
                string text = AccessHelper.GetSetting(StringTable.Get(-1177860782), settings.Components);
                if (text != string.Empty) {
                    // A non-numeric mode throws here, before any attribute is written, and the
                    // call returns EXCEPTION.
                    int num = Convert.ToInt32(text);
                    childElement2[StringTable.Get(-1177860806)] = num;
                    if (num == 2) {
                        string userName = AccessHelper.GetSetting(StringTable.Get(-1177860811), settings.Components);
                        string password = AccessHelper.GeneratePassword(8);
                        // The lookup ignores case. pagesB is separate from the pagesC and pagesD
                        // lists, so one name can carry a different password in each list.
                        AccountInfo account = this.mainForm.pagesB.Find((AccountInfo item) => item.Name.Equals(userName, StringComparison.OrdinalIgnoreCase));
                        if (account == null) {
                            AccountInfo newAccount = new AccountInfo();
                            newAccount.Name = userName;
                            newAccount.Address = password;
                            // The account is added before the commit, so it stays in pagesB even
                            // if CommitChanges throws later.
                            this.mainForm.pagesB.Add(newAccount);
                        } else {
                            password = account.Address;
                        }
                        Microsoft.Web.Administration.ConfigurationElement childElement3 = childElement2.GetChildElement(StringTable.Get(-1177860847));
                        childElement3[StringTable.Get(-1177860857)] = userName;
                        childElement3[StringTable.Get(-1177860888)] = password;
                        // This log line holds the user name only; the password is not part of it.
                        this.WriteLog(StringTable.Get(-1177855334) + settings.ProjectTitle + StringTable.Get(-1177860903) + userName);
                    }
                    // The mode line is logged for every mode, 2 included, after the optional
                    // account line.
                    this.WriteLog(StringTable.Get(-1177855334) + settings.ProjectTitle + StringTable.Get(-1177860938) + text);
                }
                serverManager.CommitChanges();
            }
            result.Kind = ResultStatus.OK_CMD_EXECUTED;
            result.Key = StringTable.Get(-1177860971);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = StringTable.Get(-1177861030) + ex.Message;
            result.Value = ex;
        }
        return result;
    }

    /// <summary>
    /// Adjusts two authentication elements under the security child of the FTP server element. The
    /// first key turns one element on or off and may add a second attribute and an account whose
    /// password comes from pagesC. The second key controls another element: a true spelling
    /// disables it, an empty key enables it, and any other value leaves it alone. One commit covers
    /// both parts.
    /// </summary>
    private Setting ApplyFtpAuthentication(ProjectSettings settings) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Site site = serverManager.Sites[settings.ProjectTitle];
                Microsoft.Web.Administration.ConfigurationElement childElement = ((Microsoft.Web.Administration.ConfigurationElement)site).GetChildElement(StringTable.Get(-1177854889));
                Microsoft.Web.Administration.ConfigurationElement childElement2 = childElement.GetChildElement(StringTable.Get(-1177861061));
                Microsoft.Web.Administration.ConfigurationElement childElement3 = childElement2.GetChildElement(StringTable.Get(-1177861078));
                string text = AccessHelper.GetSetting(StringTable.Get(-1177861089), settings.Components);
                if (text != string.Empty) {
                    Microsoft.Web.Administration.ConfigurationElement childElement4 = childElement3.GetChildElement(StringTable.Get(-1177861116));
                    // Either true spelling enables this element; any other non-empty text disables
                    // it.
                    childElement4[StringTable.Get(-1177854941)] = (text.Equals(StringTable.Get(-1177855781), StringComparison.OrdinalIgnoreCase) || text == StringTable.Get(-1177854959));
                    // The summary starts from the written value read back as text, then the
                    // optional parts are appended.
                    string text2 = childElement4[StringTable.Get(-1177854941)].ToString();
                    text = AccessHelper.GetSetting(StringTable.Get(-1177861150), settings.Components);
                    if (text != string.Empty) {
                        // Stored as text without a check; an empty read skips it.
                        childElement4[StringTable.Get(-1177861173)] = text;
                        text2 = text2 + StringTable.Get(-1177861196) + text;
                    }
                    text = AccessHelper.GetSetting(StringTable.Get(-1177861231), settings.Components);
                    if (text != string.Empty) {
                        string userName = text;
                        string password = AccessHelper.GeneratePassword(8);
                        // Account handling mirrors ApplyFtpUserIsolation but uses pagesC, so a
                        // name used in both methods gets independent passwords.
                        AccountInfo account = this.mainForm.pagesC.Find((AccountInfo item) => item.Name.Equals(userName, StringComparison.OrdinalIgnoreCase));
                        if (account == null) {
                            AccountInfo newAccount = new AccountInfo();
                            newAccount.Name = userName;
                            newAccount.Address = password;
                            // The new account is added before the commit, so it stays in pagesC
                            // even when the commit later fails.
                            this.mainForm.pagesC.Add(newAccount);
                        } else {
                            password = account.Address;
                        }
                        childElement4[StringTable.Get(-1177861255)] = userName;
                        childElement4[StringTable.Get(-1177861272)] = password;
                        text2 = text2 + StringTable.Get(-1177861273) + userName;
                    }
                    this.WriteLog(StringTable.Get(-1177855334) + settings.ProjectTitle + StringTable.Get(-1177861290) + text2);
                }
                text = AccessHelper.GetSetting(StringTable.Get(-1177861326), settings.Components);
                // Only two cases act: a true spelling writes false and an empty key writes true.
                // Other non-empty text changes nothing and logs nothing.
                if (text != string.Empty) {
                    Microsoft.Web.Administration.ConfigurationElement childElement4 = childElement3.GetChildElement(StringTable.Get(-1177861338));
                    if (text.Equals(StringTable.Get(-1177855781), StringComparison.OrdinalIgnoreCase) || text == StringTable.Get(-1177854959)) {
                        childElement4[StringTable.Get(-1177854941)] = false;
                        this.WriteLog(StringTable.Get(-1177855334) + settings.ProjectTitle + StringTable.Get(-1177861376));
                    }
                } else {
                    Microsoft.Web.Administration.ConfigurationElement childElement4 = childElement3.GetChildElement(StringTable.Get(-1177861338));
                    childElement4[StringTable.Get(-1177854941)] = true;
                    this.WriteLog(StringTable.Get(-1177855334) + settings.ProjectTitle + StringTable.Get(-1177861428));
                }
                serverManager.CommitChanges();
            }
            result.Kind = ResultStatus.OK_CMD_EXECUTED;
            result.Key = StringTable.Get(-1177861469);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = StringTable.Get(-1177861515) + ex.Message;
            result.Value = ex;
        }
        return result;
    }

    /// <summary>
    /// Adds one rule to the authorization collection at the location path named by ProjectTitle,
    /// with permission bits taken from settings.Comment. Unless the form's checkbox is checked,
    /// existing rules are cleared first, so unchecked means replace and checked means append. An
    /// empty Comment adds no rule, yet the call still commits and reports success.
    /// </summary>
    private Setting ApplyFtpAuthorization(ProjectSettings settings) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        // The two permission bits; other bits of a numeric Comment are ignored.
        int num = 1;
        int num2 = 2;
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Configuration applicationHostConfiguration = serverManager.GetApplicationHostConfiguration();
                Microsoft.Web.Administration.ConfigurationSection section = applicationHostConfiguration.GetSection(StringTable.Get(-1177861541), settings.ProjectTitle);
                Microsoft.Web.Administration.ConfigurationElementCollection collection = ((Microsoft.Web.Administration.ConfigurationElement)section).GetCollection();
                string text = settings.Comment;
                if (text != string.Empty) {
                    if (!this.mainForm.treeShowCheck.Checked) {
                        // Clear happens before parsing, but nothing is committed until the end, so
                        // a parse failure below still leaves the stored rules intact.
                        collection.Clear();
                    }
                    int num3 = 0;
                    string text2 = string.Empty;
                    // Named form, chosen when the marker entry appears: each bit is set when its
                    // keyword occurs anywhere in the text ignoring case, and the whole text
                    // becomes the log label.
                    if (text.IndexOf(StringTable.Get(-1177861591), StringComparison.OrdinalIgnoreCase) != -1) {
                        num3 |= (text.IndexOf(StringTable.Get(-1177861594), StringComparison.OrdinalIgnoreCase) != -1 ? num : 0);
                        num3 |= (text.IndexOf(StringTable.Get(-1177861609), StringComparison.OrdinalIgnoreCase) != -1 ? num2 : 0);
                        text2 = text;
                    } else {
                        // Numeric form: Comment must be a decimal integer. Example: '3' gives bits
                        // 1 and 2 with both labels, '2' gives only bit 2, and '4' gives 0, which
                        // still adds a rule with no permission bits.
                        int num4 = Convert.ToInt32(text);
                        if ((num4 & num) == num) {
                            num3 |= num;
                            text2 += StringTable.Get(-1177861594);
                        }
                        if ((num4 & num2) == num2) {
                            num3 |= num2;
                            text2 += StringTable.Get(-1177861639);
                        }
                    }
                    // Each rule gets the same two fixed attribute values plus the computed bits.
                    Microsoft.Web.Administration.ConfigurationElement ruleElement = collection.CreateElement(StringTable.Get(-1177861652));
                    ruleElement[StringTable.Get(-1177861658)] = StringTable.Get(-1177861673);
                    ruleElement[StringTable.Get(-1177861693)] = StringTable.Get(-1177861697);
                    ruleElement[StringTable.Get(-1177861705)] = num3;
                    collection.Add(ruleElement);
                    this.WriteLog(StringTable.Get(-1177855334) + settings.ProjectTitle + StringTable.Get(-1177861735) + text2);
                }
                serverManager.CommitChanges();
            }
            result.Kind = ResultStatus.OK_CMD_EXECUTED;
            result.Key = StringTable.Get(-1177861778);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = StringTable.Get(-1177861836) + ex.Message;
            result.Value = ex;
        }
        return result;
    }

    /// <summary>
    /// Brings the FTP IP security list at the location path ProjectTitle in line with
    /// settings.Filters, adding only entries that FindElement does not already find. Nothing is
    /// opened or committed when all four filter lists are empty, and that case still reports
    /// OK_CMD_EXECUTED. Each new entry is inserted at index 0, so entries added later end up in
    /// front of those added earlier.
    /// </summary>
    private Setting ApplyFtpIpSecurity(ProjectSettings settings) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        try {
            FilterOptions hsts = settings.Filters;
            string msg = string.Empty;
            bool flag = hsts.AllowedNames.Count > 0 || hsts.BlockedNames.Count > 0 || hsts.IncludePatterns.Count > 0 || hsts.ExcludePatterns.Count > 0;
            if (flag) {
                using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                    Microsoft.Web.Administration.Configuration applicationHostConfiguration = serverManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection section = applicationHostConfiguration.GetSection(StringTable.Get(-1177861858), settings.ProjectTitle);
                    Microsoft.Web.Administration.ConfigurationElementCollection collection = ((Microsoft.Web.Administration.ConfigurationElement)section).GetCollection();
                    // The section attribute is copied from IsEnabled on each run that reaches this
                    // line, overwriting the stored value.
                    section[StringTable.Get(-1177861911)] = hsts.IsEnabled;
                    Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration = collection;
                    string text = StringTable.Get(-1177861652);
                    string text2 = StringTable.Get(-1177861923);
                    string text3 = StringTable.Get(-1177861939);
                    // The baseline entry is created only when no element with this attribute pair
                    // exists; an existing one keeps its position.
                    if (this.FindElement(collectionConfiguration, text, new string[] {
                        text2,
                        text3
                    }) == null) {
                        Microsoft.Web.Administration.ConfigurationElement ruleElement = collection.CreateElement(StringTable.Get(-1177861652));
                        ruleElement[StringTable.Get(-1177861923)] = StringTable.Get(-1177861939);
                        ruleElement[StringTable.Get(-1177861955)] = true;
                        // Inserted first at index 0, so after the loops below it sits behind every
                        // newly added entry but ahead of older ones.
                        collection.AddAt(0, ruleElement);
                    }
                    if (hsts.AllowedNames.Count > 0) {
                        foreach (string text4 in hsts.AllowedNames) {
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration2 = collection;
                            string text5 = StringTable.Get(-1177861652);
                            string text6 = StringTable.Get(-1177861973);
                            string value = text4;
                            // FindElement compares tag name and attribute value ignoring case, so
                            // 'A1' and 'a1' count as one entry and only the first is added.
                            if (this.FindElement(collectionConfiguration2, text5, new string[] {
                                text6,
                                value
                            }) == null) {
                                Microsoft.Web.Administration.ConfigurationElement ruleElement = collection.CreateElement(StringTable.Get(-1177861652));
                                ruleElement[StringTable.Get(-1177861973)] = text4;
                                // Allowed names and include patterns store false in this
                                // attribute; blocked names and exclude patterns store true.
                                ruleElement[StringTable.Get(-1177861955)] = false;
                                collection.AddAt(0, ruleElement);
                                msg = string.Format(StringTable.Get(-1177861988), settings.ProjectTitle, text4);
                                this.WriteLog(msg);
                            }
                        }
                    }
                    if (hsts.IncludePatterns.Count > 0) {
                        foreach (string value2 in hsts.IncludePatterns) {
                            // Pattern entries have the form 'first,second'. Only the first part is
                            // used for the duplicate check, and an entry without a comma fails at
                            // array[1], turning the whole call into EXCEPTION with nothing
                            // committed.
                            string[] array = value2.Split(new char[] {
                                ','
                            });
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration3 = collection;
                            string text7 = StringTable.Get(-1177861652);
                            string text8 = StringTable.Get(-1177861923);
                            string value = array[0].Trim();
                            if (this.FindElement(collectionConfiguration3, text7, new string[] {
                                text8,
                                value
                            }) == null) {
                                Microsoft.Web.Administration.ConfigurationElement ruleElement = collection.CreateElement(StringTable.Get(-1177861652));
                                ruleElement[StringTable.Get(-1177861923)] = array[0].Trim();
                                // The second part is stored trimmed; a third part after another
                                // comma is ignored.
                                ruleElement[StringTable.Get(-1177862028)] = array[1].Trim();
                                ruleElement[StringTable.Get(-1177861955)] = false;
                                // Insertion order across the four loops, for one new item in each
                                // list, gives front to back: exclude pattern, blocked name,
                                // include pattern, allowed name, baseline, then older entries.
                                collection.AddAt(0, ruleElement);
                                msg = string.Format(StringTable.Get(-1177862043), settings.ProjectTitle, array[0], array[1]);
                                this.WriteLog(msg);
                            }
                        }
                    }
                    if (hsts.BlockedNames.Count > 0) {
                        foreach (string text9 in hsts.BlockedNames) {
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration4 = collection;
                            string text10 = StringTable.Get(-1177861652);
                            string text11 = StringTable.Get(-1177861973);
                            string value = text9;
                            if (this.FindElement(collectionConfiguration4, text10, new string[] {
                                text11,
                                value
                            }) == null) {
                                Microsoft.Web.Administration.ConfigurationElement ruleElement = collection.CreateElement(StringTable.Get(-1177861652));
                                ruleElement[StringTable.Get(-1177861973)] = text9;
                                ruleElement[StringTable.Get(-1177861955)] = true;
                                collection.AddAt(0, ruleElement);
                                msg = string.Format(StringTable.Get(-1177862081), settings.ProjectTitle, text9);
                                this.WriteLog(msg);
                            }
                        }
                    }
                    if (hsts.ExcludePatterns.Count > 0) {
                        foreach (string value3 in hsts.ExcludePatterns) {
                            string[] array2 = value3.Split(new char[] {
                                ','
                            });
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration5 = collection;
                            string text12 = StringTable.Get(-1177861652);
                            string text13 = StringTable.Get(-1177861923);
                            string value = array2[0].Trim();
                            if (this.FindElement(collectionConfiguration5, text12, new string[] {
                                text13,
                                value
                            }) == null) {
                                Microsoft.Web.Administration.ConfigurationElement ruleElement = collection.CreateElement(StringTable.Get(-1177861652));
                                ruleElement[StringTable.Get(-1177861923)] = array2[0].Trim();
                                ruleElement[StringTable.Get(-1177862028)] = array2[1].Trim();
                                ruleElement[StringTable.Get(-1177861955)] = true;
                                collection.AddAt(0, ruleElement);
                                msg = string.Format(StringTable.Get(-1177862121), settings.ProjectTitle, array2[0], array2[1]);
                                this.WriteLog(msg);
                            }
                        }
                    }
                    // One commit after all four loops; messages were logged inside the loops, so a
                    // failing commit leaves log lines for entries that were not saved.
                    serverManager.CommitChanges();
                }
            }
            result.Kind = ResultStatus.OK_CMD_EXECUTED;
            result.Key = StringTable.Get(-1177858080);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = StringTable.Get(-1177858123) + ex.Message;
            result.Value = ex;
        }
        return result;
    }

    /// <summary>
    /// Entry point for FTP site settings. It confirms that the site named ProjectTitle exists, then
    /// runs the nine ApplyFtp steps in a fixed order and appends each step's Setting to list. Each
    /// step opens and commits its own ServerManager and catches its own exceptions, so one failing
    /// step adds an EXCEPTION entry and the next step still runs. The returned Setting only says
    /// the sequence finished; per-step outcomes must be read from list.
    /// </summary>
    public Setting ApplyAllSettings(ProjectSettings settings, List<Setting> list) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        // A null list is replaced by a local one, so in that case the step results are collected
        // but never reach the caller.
        if (list == null) {
            list = new List<Setting>();
        }
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                // This outer ServerManager is used for the existence check; the steps below open
                // their own instances.
                Microsoft.Web.Administration.Site site = serverManager.Sites[settings.ProjectTitle];
                if (site == null) {
                    // When the site is missing, no step runs and list stays as it was.
                    result.Kind = ResultStatus.NOT_FOUND;
                    result.Key = StringTable.Get(-1177858146);
                    return result;
                }
                // Log settings run first and root credentials last; each step reads the site
                // afresh, so this order decides which committed state a later step sees.
                list.Add(this.ApplyFtpLogSettings(settings));
                list.Add(this.ApplyFtpSslSettings(settings));
                list.Add(this.ApplyFtpConnectionSettings(settings));
                list.Add(this.ApplyFtpServerSettings(settings));
                list.Add(this.ApplyFtpUserIsolation(settings));
                list.Add(this.ApplyFtpAuthentication(settings));
                list.Add(this.ApplyFtpAuthorization(settings));
                list.Add(this.ApplyFtpIpSecurity(settings));
                list.Add(this.ApplyFtpRootCredentials(settings));
                // The outer instance has no edits of its own, so this commit carries none of the
                // steps' changes; each step already committed its own.
                serverManager.CommitChanges();
            }
            result.Kind = ResultStatus.OK_CMD_EXECUTED;
            result.Key = StringTable.Get(-1177858185);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
        }
        return result;
    }

    /// <summary>
    /// Creates a site named ProjectTitle with ProjectDescription as its physical path and port 21,
    /// then clears the binding that Add created and adds one binding per HostEntries item with the
    /// protocol entry. With no HostEntries, the site is committed with no bindings at all. Success
    /// is reported as NEW_SITE_CREATED rather than OK_CMD_EXECUTED.
    /// </summary>
    public Setting CreateSite(ProjectSettings settings) {
        Setting result = new Setting(ResultStatus.PENDING, string.Empty, null, string.Empty);
        try {
            string protocol = StringTable.Get(-1177854021);
            string text = StringTable.Get(-1177858230);
            string text2 = string.Empty;
            bool flag = false;
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Site site = serverManager.Sites.Add(settings.ProjectTitle, settings.ProjectDescription, 21);
                if (site != null) {
                    site.Bindings.Clear();
                    foreach (HostPortEntry entry in settings.HostEntries) {
                        // Each binding joins Host, Port and Target with the separator entry; e.g.
                        // host 'h', port 21 and target 't' give 'h', separator, '21', separator,
                        // 't'.
                        text = entry.Host + StringTable.Get(-1177854027) + entry.Port + StringTable.Get(-1177854027) + entry.Target;
                        site.Bindings.Add(text, protocol);
                        // text2 gathers every binding, each preceded by a table entry, for the log
                        // line below.
                        text2 = text2 + StringTable.Get(-1177858235) + text;
                    }
                    flag = true;
                }
                serverManager.CommitChanges();
            }
            // The log line is written only when Add returned a site, and only after the commit.
            if (flag) {
                this.WriteLog(StringTable.Get(-1177855334) + settings.ProjectTitle + StringTable.Get(-1177858243) + settings.ProjectDescription + StringTable.Get(-1177858257) + text2);
            }
            result.Kind = ResultStatus.NEW_SITE_CREATED;
            result.Key = StringTable.Get(-1177858274);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
        }
        return result;
    }

    /// <summary>
    /// Reports ALREADY_EXISTS with the Site object in Value when a site of that name exists,
    /// otherwise NOT_FOUND. The ServerManager that produced the Site is disposed before the method
    /// returns.
    /// </summary>
    public Setting FindSite(string siteName) {
        Setting result = new Setting(ResultStatus.NOT_FOUND, string.Empty, null, string.Empty);
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Site site = serverManager.Sites[siteName];
                if (site != null) {
                    result.Kind = ResultStatus.ALREADY_EXISTS;
                    result.Value = site;
                }
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
        }
        return result;
    }

    /// <summary>
    /// Adds certificate bindings to the site named job.Description for each HostPortEntry in
    /// job.Fallbacks that the site does not already have. The certificate is the first one in the
    /// local machine's personal store whose FriendlyName equals the site name ignoring case; its
    /// hash and the store name go into each new binding. Changes are committed only when that
    /// certificate has a private key; without one no binding is added and the result is NOT_FOUND.
    /// When the site, the fallbacks or the certificate are missing, the result keeps its initial
    /// UNEXPECTED_CATCH kind.
    /// </summary>
    public Setting EnsureCertificateBindings(JobConfig job) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Key = StringTable.Get(-1177856458);
        string msg = StringTable.Get(-1177858319);
        bool flag = false;
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                byte[] cerHash = null;
                string text = string.Empty;
                string text2 = string.Empty;
                Microsoft.Web.Administration.Site site = serverManager.Sites[job.Description];
                if (site != null && job.Fallbacks.Count > 0) {
                    X509Store x509Store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                    // Opened read-only: the store is only searched, and each new binding carries
                    // the certificate's hash and store name.
                    x509Store.Open(OpenFlags.ReadOnly);
                    foreach (X509Certificate2 x509Certificate in x509Store.Certificates) {
                        if (x509Certificate.FriendlyName.Equals(job.Description, StringComparison.OrdinalIgnoreCase)) {
                            // text doubles as the found flag: it stays empty unless a certificate
                            // matched, and the block below runs only when it is set.
                            text = x509Store.Name;
                            cerHash = x509Certificate.GetCertHash();
                            // Only the first match is used; a later certificate with the same
                            // friendly name is never considered.
                            flag = x509Certificate.HasPrivateKey;
                            break;
                        }
                    }
                    if (text != string.Empty) {
                        foreach (HostPortEntry entry in job.Fallbacks) {
                            bool flag2 = false;
                            // The binding string is whatever HostPortEntry.ToString returns,
                            // compared with BindingInformation ignoring case, so its format must
                            // match the stored binding text for the skip to work.
                            text2 = entry.ToString();
                            foreach (Microsoft.Web.Administration.Binding binding in site.Bindings) {
                                if (binding.BindingInformation.Equals(text2, StringComparison.OrdinalIgnoreCase)) {
                                    flag2 = true;
                                    break;
                                }
                            }
                            if (!flag2) {
                                if (flag) {
                                    Microsoft.Web.Administration.Binding binding2 = site.Bindings.Add(text2, cerHash, text);
                                    // The protocol is set after Add, replacing the one Add
                                    // assigned.
                                    binding2.Protocol = StringTable.Get(-1177858339);
                                    // msg is replaced on each added binding, so the final log line
                                    // and Key describe only the last one added; if none was added,
                                    // msg keeps its initial table text.
                                    msg = string.Format(StringTable.Get(-1177858359), job.Description, text2, text);
                                }
                            }
                        }
                        if (flag) {
                            serverManager.CommitChanges();
                            result.Kind = ResultStatus.OK_CMD_EXECUTED;
                        } else {
                            // text2 here holds the last fallback examined, so the message names
                            // that entry.
                            msg = string.Format(StringTable.Get(-1177858424), job.Description, text2, text);
                            result.Kind = ResultStatus.NOT_FOUND;
                        }
                        this.WriteLog(msg);
                        result.Key = msg;
                    }
                    x509Store.Close();
                }
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            // Key gets the full ToString, stack trace included, unlike the FTP methods that store
            // only Message.
            result.Key = ex.ToString();
            result.Value = ex;
            this.WriteLog(string.Format(StringTable.Get(-1177858497), job.Description, ex.ToString()));
        }
        return result;
    }

    /// <summary>
    /// Creates the site named job.Description, or with flag true reuses an existing one, and then
    /// replaces all its bindings with those built from job.Steps. When job.IsActive is false, the
    /// physical path in job.Label must be an existing directory, checked before IIS is touched. If
    /// FindAppPool finds a pool named job.Token, it becomes the default pool for the site's new
    /// applications.
    /// </summary>
    public Setting CreateOrUpdateSite(JobConfig job, bool flag) {
        Setting result = new Setting(ResultStatus.PENDING, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177858551);
        string text = string.Empty;
        // The directory check runs only for inactive jobs, so an active job can create a site
        // whose path is missing.
        if (!job.IsActive) {
            if (string.IsNullOrEmpty(job.Label) || !Directory.Exists(job.Label)) {
                text = job.Description + StringTable.Get(-1177858556) + job.Label;
                this.WriteLog(text);
                result.Kind = ResultStatus.ERROR_PATH_SITE_NOT_FOUND;
                result.Key = text;
                return result;
            }
        }
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Site site = serverManager.Sites[job.Description];
                // With flag false an existing site is an error; with flag true it is reused and
                // its bindings rewritten.
                if (site != null && !flag) {
                    result.Kind = ResultStatus.ERROR_DUPLICATED_SITE;
                    result.Key = StringTable.Get(-1177858578);
                    return result;
                }
                if (site == null) {
                    // A new site starts on port 80 with job.Label as its physical path; the
                    // binding that Add creates is removed by the Clear below.
                    site = serverManager.Sites.Add(job.Description, job.Label, 80);
                }
                // FindAppPool opens its own ServerManager and logs when the pool exists; a missing
                // pool leaves the site's default pool setting as it was.
                if (this.FindAppPool(job.Token).Kind == ResultStatus.ALREADY_EXISTS) {
                    site.ApplicationDefaults.ApplicationPoolName = job.Token;
                }
                ((Microsoft.Web.Administration.ConfigurationElement)site.VirtualDirectoryDefaults)[StringTable.Get(-1177858642)] = false;
                // Every binding is dropped, including any added by EnsureCertificateBindings, so
                // that method must run after this one for its bindings to remain.
                site.Bindings.Clear();
                string bindingInfo;
                foreach (HostPortEntry entry in job.Steps) {
                    // An empty Host is replaced by a table entry before joining; e.g. Host '',
                    // Port 80, Target 'x' gives that entry, separator, '80', separator, 'x'.
                    bindingInfo = (entry.Host == string.Empty ? StringTable.Get(-1177861697) : entry.Host) + StringTable.Get(-1177854027) + entry.Port + StringTable.Get(-1177854027) + entry.Target;
                    bool flag2 = false;
                    // The search covers bindings added earlier in this loop, so duplicate Steps
                    // entries, compared in lower case, yield one binding.
                    foreach (Microsoft.Web.Administration.Binding binding in site.Bindings) {
                        if (binding.BindingInformation.ToLower() == bindingInfo.ToLower()) {
                            flag2 = true;
                            break;
                        }
                    }
                    if (!flag2) {
                        // Every binding from Steps uses the same protocol entry.
                        site.Bindings.Add(bindingInfo, StringTable.Get(-1177858666));
                    }
                }
                serverManager.CommitChanges();
                // JoinSteps supplies the step list for the message; the log is written only after
                // a successful commit.
                text = string.Format(StringTable.Get(-1177858687), job.Description, job.Token, job.JoinSteps());
                this.WriteLog(text);
            }
            result.Kind = ResultStatus.NEW_SITE_CREATED;
            result.Key = text;
            result.Value = null;
            // A second log line marks the end of the call; it is skipped when anything above
            // throws.
            this.WriteLog(string.Format(StringTable.Get(-1177858738), job.Description));
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
            this.WriteLog(string.Format(StringTable.Get(-1177858763), job.Description, ex.ToString()));
        }
        return result;
    }

    /// <summary>
    /// Starts from a default table entry; a value that parses to 1, 4 or 5 assigns the entry at the
    /// same key, and every other input, including non-numeric text, keeps the default.
    /// </summary>
    private string GetHandlerAccess(string value) {
        string text = StringTable.Get(-1177858805);
        int num = 5;
        if (int.TryParse(value, out num)) {
            switch (num) {
            case 1:
            case 4:
            case 5:
                text = StringTable.Get(-1177858805);
                break;
            }
        }
        return text;
    }

    /// <summary>
    /// Adds one application or virtual directory for project under the site named job.Description,
    /// applies the per-path settings the project fills in, and returns one Setting per action. The
    /// first stage runs inside one ServerManager and commits once; the second stage calls five
    /// public methods that each open and commit their own ServerManager, so they read what the
    /// first stage saved. A duplicate application or directory ends the call early with an
    /// ERROR_DUPLICATED_SITE entry, and an exception adds one EXCEPTION entry after whatever was
    /// already collected.
    /// </summary>
    public List<Setting> ApplySiteConfiguration(JobConfig job, ProjectConfig project) {
        List<Setting> list = new List<Setting>();
        Setting result = null;
        string text = string.Empty;
        string text2 = string.Empty;
        string text3 = string.Empty;
        string text4 = string.Empty;
        // Projects whose Alias is the separator entry, or another excluded name ignoring case, are
        // skipped with an empty list.
        if (project.Alias == StringTable.Get(-1177854140) || project.Alias.Equals(StringTable.Get(-1177858824), StringComparison.OrdinalIgnoreCase)) {
            return list;
        }
        // For projects that are not selected, a blank Identifier or one that is not an existing
        // directory also returns an empty list; selected projects skip this check.
        if (!project.IsSelected) {
            if (AccessHelper.IsBlank(project.Identifier)) {
                return list;
            }
            if (!Directory.Exists(project.Identifier)) {
                return list;
            }
        }
        // text3 is the physical path; text2 is the virtual path, the separator entry followed by
        // the project's suffix after its marker.
        text3 = project.Identifier;
        text2 = StringTable.Get(-1177854140) + project.GetSuffixAfterMarker();
        string basePath = string.Empty;
        bool flag = false;
        // When a target component exists, basePath comes from its trimmed Description with one
        // substring replaced, and flag is true only if the tails of Location and basePath, from
        // the marker onward, are equal ignoring case. A marker that is absent, or found at index
        // 0, in either string leaves flag false.
        ComponentInfo component = project.Components.Find(IsTargetComponent);
        if (component != null) {
            string marker = StringTable.Get(-1177858829);
            basePath = component.Description.Trim().Replace(StringTable.Get(-1177858847), StringTable.Get(-1177858852));
            int num = 0;
            num = project.Location.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
            if (num > 0) {
                string locationTail = project.Location.Substring(num);
                num = basePath.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
                if (num > 0) {
                    string baseTail = basePath.Substring(num);
                    flag = locationTail.Equals(baseTail, StringComparison.OrdinalIgnoreCase);
                }
            }
        } else {
            // Without a target component, the project's own Location is the base and flag is
            // always true.
            flag = true;
            basePath = project.Location;
        }
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Site site = serverManager.Sites[job.Description];
                // The project's pool is used only if it exists; otherwise a default pool entry is
                // assigned to any new application.
                if (this.FindAppPool(project.Author).Kind == ResultStatus.ALREADY_EXISTS) {
                    text = project.Author;
                } else {
                    text = StringTable.Get(-1177858877);
                }
                // Directory route: taken when DefaultName equals the first entry, or the second
                // entry with an empty Author. All other projects take the application route in the
                // else branch.
                if (project.DefaultName == StringTable.Get(-1177854320) || (project.DefaultName == StringTable.Get(-1177858904) && string.IsNullOrEmpty(project.Author))) {
                    // The parent application path is the separator plus what follows the marker in
                    // basePath, skipping six characters from the marker's start; e.g. a marker at
                    // 10 in a 30-character basePath takes Substring(16). With no marker, or
                    // nothing after it, the parent stays the separator entry itself.
                    int num2 = basePath.IndexOf(StringTable.Get(-1177858913), StringComparison.OrdinalIgnoreCase);
                    string text5 = StringTable.Get(-1177854140);
                    if (num2 > 0 && num2 + 6 < basePath.Length) {
                        text5 = StringTable.Get(-1177854140) + basePath.Substring(num2 + 6);
                    }
                    // Only an empty basePath falls back to Location, and there the part after the
                    // last separator is cut off, leaving the parent path.
                    if (string.IsNullOrEmpty(basePath)) {
                        num2 = project.Location.IndexOf(StringTable.Get(-1177858913), StringComparison.OrdinalIgnoreCase);
                        if (num2 > 0 && num2 + 6 < project.Location.Length) {
                            text5 = StringTable.Get(-1177854140) + project.Location.Substring(num2 + 6);
                            num2 = text5.LastIndexOf(StringTable.Get(-1177854140));
                            if (num2 > 0) {
                                text5 = text5.Substring(0, num2);
                            }
                        }
                    }
                    Microsoft.Web.Administration.Application application = site.Applications[text5];
                    // A parent that does not exist falls back to the separator-keyed application,
                    // and text5 is reset so the prefix removal below is skipped.
                    if (application == null) {
                        application = site.Applications[StringTable.Get(-1177854140)];
                        text5 = StringTable.Get(-1177854140);
                    }
                    // While job.IsBusy is true this route creates nothing but the settings further
                    // down are still applied.
                    if (!job.IsBusy) {
                        // flag together with a non-empty Author turns this into an application at
                        // text3 on the chosen pool, without the duplicate check used for
                        // directories.
                        if (flag && !string.IsNullOrEmpty(project.Author)) {
                            application = site.Applications.Add(text2, text3);
                            application.ApplicationPoolName = text;
                        } else {
                            Microsoft.Web.Administration.VirtualDirectory virtualDirectory = application.VirtualDirectories[text2];
                            // An existing directory with this path stops the whole call; the
                            // returned list holds only this entry and nothing has been committed.
                            if (virtualDirectory != null) {
                                result = new Setting(ResultStatus.ERROR_DUPLICATED_SITE, string.Empty, null, string.Empty);
                                result.Note = StringTable.Get(-1177858932);
                                result.Value = virtualDirectory;
                                result.Key = StringTable.Get(-1177858960) + text2 + StringTable.Get(-1177858977) + text3;
                                list.Add(result);
                                return list;
                            }
                            // Directory paths are relative to their application, so the parent
                            // path is removed from text2; Replace removes every occurrence, not
                            // just a leading one, e.g. text5 followed by 'X' becomes just 'X'.
                            if (text5 != StringTable.Get(-1177854140)) {
                                text2 = text2.Replace(text5, string.Empty);
                            }
                            virtualDirectory = application.VirtualDirectories.Add(text2, text3);
                        }
                    }
                } else {
                    // Application route: an application already at text2 stops the call with
                    // ERROR_DUPLICATED_SITE and nothing committed.
                    Microsoft.Web.Administration.Application application2 = site.Applications[text2];
                    if (application2 != null) {
                        result = new Setting(ResultStatus.ERROR_DUPLICATED_SITE, string.Empty, null, string.Empty);
                        result.Note = StringTable.Get(-1177859000);
                        result.Value = application2;
                        result.Key = StringTable.Get(-1177859009) + text2 + StringTable.Get(-1177858977) + text3;
                        list.Add(result);
                        return list;
                    }
                    // With the second DefaultName entry and a matching base, a new application is
                    // added; otherwise the project becomes a virtual directory of the application
                    // found from basePath, and nothing is added when that application is missing
                    // or basePath lacks the marker.
                    if (project.DefaultName == StringTable.Get(-1177858904) && flag) {
                        application2 = site.Applications.Add(text2, text3);
                        application2.ApplicationPoolName = text;
                    } else {
                        int num3 = basePath.IndexOf(StringTable.Get(-1177858913), StringComparison.OrdinalIgnoreCase);
                        if (num3 > 0 && num3 + 6 < basePath.Length) {
                            string text6 = StringTable.Get(-1177854140) + basePath.Substring(num3 + 6);
                            Microsoft.Web.Administration.Application application3 = site.Applications[text6];
                            if (application3 != null) {
                                text2 = text2.Replace(text6, string.Empty);
                                application3.VirtualDirectories.Add(text2, text3);
                            }
                        }
                    }
                }
                // text4 is the configuration path for the section helpers below: site name,
                // separator and Alias, or site name, separator and Location's tail after the
                // marker when Location has one.
                text4 = job.Description + StringTable.Get(-1177854140) + project.Alias;
                int num4 = project.Location.IndexOf(StringTable.Get(-1177858913), StringComparison.OrdinalIgnoreCase);
                if (num4 > 0 && num4 + 6 < project.Location.Length) {
                    text4 = job.Description + StringTable.Get(-1177854140) + project.Location.Substring(num4 + 6);
                }
                if (!string.IsNullOrEmpty(project.Hostname)) {
                    // Tries web.config first (flag true) and, only on an exception, the
                    // applicationHost location path; ApplyAllSiteSettings tries the two in the
                    // opposite order.
                    result = this.ApplyDefaultDocumentFiles(serverManager, job, project, text4, true);
                    if (result.Kind == ResultStatus.EXCEPTION) {
                        result = this.ApplyDefaultDocumentFiles(serverManager, job, project, text4, false);
                    }
                    list.Add(result);
                }
                // Each optional setting runs only when its project field is set and adds its own
                // entry; these edits share this ServerManager and are saved by the commit below.
                if (!string.IsNullOrEmpty(project.Comment)) {
                    result = this.ApplyHttpRedirect(serverManager, job, project, text4);
                    list.Add(result);
                }
                if (!string.IsNullOrEmpty(project.Detail)) {
                    result = this.ApplyClientCache(serverManager, job, project, text4);
                    list.Add(result);
                }
                // A TimeoutSeconds of zero or less skips the access-flags step entirely rather
                // than writing an empty flag set.
                if (project.TimeoutSeconds > 0) {
                    result = this.ApplyFlagSetting(serverManager, job, project, text4);
                    list.Add(result);
                }
                if (project.LastModifiedTicks > 0L) {
                    // ApplyDocumentAndBrowseSettings returns one entry per section it touches, and
                    // all of them are appended.
                    List<Setting> list2 = this.ApplyDocumentAndBrowseSettings(serverManager, job, project, text4);
                    if (list2.Count > 0) {
                        list.AddRange(list2);
                    }
                }
                // This commit must come before the calls below, because each of them reads
                // configuration through a new ServerManager.
                serverManager.CommitChanges();
            }
            // The second stage always runs in this order; each method returns its own result, and
            // a failure in one does not stop the next.
            result = this.ApplyAccessRuleList(job, project);
            list.Add(result);
            result = this.ApplyRequestLimits(job, project);
            list.Add(result);
            result = this.ApplyHttpErrorSettings(job, project);
            list.Add(result);
            result = this.ApplyDirectoryBrowseSettings(job, project);
            list.Add(result);
            result = this.ApplyDefaultDocuments(job, project);
            list.Add(result);
            // This closing entry marks that the whole sequence ran; earlier entries can still be
            // EXCEPTION results from single steps.
            result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
            result.Note = StringTable.Get(-1177859043);
            result.Key = StringTable.Get(-1177859058);
            list.Add(result);
        } catch (Exception ex) {
            // An exception ends the sequence, including the one raised when the site lookup above
            // returned null; if it struck before the commit, none of this call's first-stage edits
            // are saved.
            string text7 = string.Format(StringTable.Get(-1177859083), job.Description, project.Alias, ex.ToString());
            result = new Setting(ResultStatus.EXCEPTION, string.Empty, null, string.Empty);
            result.Note = StringTable.Get(-1177859043);
            result.Key = text7;
            result.Value = ex;
            list.Add(result);
            this.WriteLog(text7);
        }
        return list;
    }

    /// <summary>
    /// Turns on up to four sections at the path of site, separator and Alias according to bits 1,
    /// 2, 16 and 4 of project.Priority, and returns a Setting naming the ones enabled. Bit 1 also
    /// writes the same attribute keys that ApplyFtpAuthentication fills with user name and
    /// password: the first is cleared when IsReady, otherwise both come from the project's primary
    /// and secondary values. A Priority of zero or less changes nothing and returns the initial
    /// UNEXPECTED_CATCH result.
    /// </summary>
    public Setting EnableLogSections(JobConfig job, ProjectConfig project) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177859129);
        result.Key = StringTable.Get(-1177856458);
        // Uses the same Alias exclusions as ApplySiteConfiguration, so both methods skip the same
        // projects.
        if (project.Alias == StringTable.Get(-1177854140) || project.Alias.Equals(StringTable.Get(-1177858824), StringComparison.OrdinalIgnoreCase)) {
            return result;
        }
        if (AccessHelper.IsBlank(project.Identifier)) {
            return result;
        }
        string text = job.Description + StringTable.Get(-1177854140) + project.Alias;
        string text2 = string.Empty;
        if (project.Priority > 0) {
            try {
                using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                    Microsoft.Web.Administration.Configuration applicationHostConfiguration = serverManager.GetApplicationHostConfiguration();
                    // Example: Priority 5 sets bits 1 and 4, enabling the first and last sections
                    // here and leaving the other two as they are.
                    if ((project.Priority & 1) == 1) {
                        Microsoft.Web.Administration.ConfigurationSection section = applicationHostConfiguration.GetSection(StringTable.Get(-1177859145), text);
                        section[StringTable.Get(-1177854941)] = true;
                        if (project.IsReady) {
                            section[StringTable.Get(-1177861255)] = string.Empty;
                            text2 += StringTable.Get(-1177859218);
                        } else {
                            section[StringTable.Get(-1177861255)] = project.GetPrimaryValue();
                            section[StringTable.Get(-1177861272)] = project.GetSecondaryValue();
                            text2 += StringTable.Get(-1177859249);
                        }
                    }
                    if ((project.Priority & 2) == 2) {
                        Microsoft.Web.Administration.ConfigurationSection section2 = applicationHostConfiguration.GetSection(StringTable.Get(-1177859280), text);
                        section2[StringTable.Get(-1177854941)] = true;
                        text2 += StringTable.Get(-1177859341);
                    }
                    if ((project.Priority & 16) == 16) {
                        Microsoft.Web.Administration.ConfigurationSection section3 = applicationHostConfiguration.GetSection(StringTable.Get(-1177859360), text);
                        section3[StringTable.Get(-1177854941)] = true;
                        text2 += StringTable.Get(-1177859420);
                    }
                    if ((project.Priority & 4) == 4) {
                        Microsoft.Web.Administration.ConfigurationSection section4 = applicationHostConfiguration.GetSection(StringTable.Get(-1177859438), text);
                        section4[StringTable.Get(-1177854941)] = true;
                        text2 += StringTable.Get(-1177859497);
                    }
                    // All enabled sections are saved together; an exception in any GetSection call
                    // keeps every one of them unsaved.
                    serverManager.CommitChanges();
                    if (text2.Length > 0) {
                        // Drops the final character of the joined names before formatting.
                        text2 = text2.Substring(0, text2.Length - 1);
                    }
                    result.Kind = ResultStatus.OK_CMD_EXECUTED;
                    result.Key = string.Format(StringTable.Get(-1177859514), text, text2);
                }
            } catch (Exception ex) {
                result.Kind = ResultStatus.EXCEPTION;
                result.Key = ex.ToString();
                result.Value = ex;
            }
        }
        return result;
    }

    /// <summary>
    /// Writes the access-flags string built by FormatAccessFlags into one section at path, using
    /// project.TimeoutSeconds, or job.Depth when project is null. It works in the caller's
    /// ServerManager and does not commit.
    /// </summary>
    private Setting ApplyFlagSetting(Microsoft.Web.Administration.ServerManager serverManager, JobConfig job, ProjectConfig project, string path) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177859548);
        string text = string.Empty;
        int num = (project == null) ? job.Depth : project.TimeoutSeconds;
        try {
            Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177859574), path, false);
            section[StringTable.Get(-1177859615)] = this.FormatAccessFlags(num);
            result.Kind = ResultStatus.OK_CMD_EXECUTED;
            // The Key reads the attribute back, so it shows the stored text rather than the
            // number.
            result.Key = StringTable.Get(-1177859632) + section[StringTable.Get(-1177859615)].ToString();
        } catch (Exception ex) {
            text = string.Format(StringTable.Get(-1177859646), job.Description, (project == null) ? string.Empty : project.Alias, ex.ToString());
            result.Key = text;
            result.Value = ex;
            result.Kind = ResultStatus.EXCEPTION;
            this.WriteLog(text);
        }
        return result;
    }

    /// <summary>
    /// Sets two sections at path from one 64-bit value, project.LastModifiedTicks or job.MaxBytes
    /// when project is null, and returns one Setting per section. Bit 30 (1073741824) switches the
    /// first section, bit 31 (2147483648) the second, and the low bits feed FormatBrowseFlags for
    /// the second section's flags attribute. Each section has its own try, so a failure in the
    /// first still lets the second run.
    /// </summary>
    private List<Setting> ApplyDocumentAndBrowseSettings(Microsoft.Web.Administration.ServerManager serverManager, JobConfig job, ProjectConfig project, string path) {
        List<Setting> list = new List<Setting>();
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177859696);
        long num = (project == null) ? job.MaxBytes : project.LastModifiedTicks;
        string text = string.Empty;
        try {
            Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177859711), path, false);
            // Example: 2147483666 = 2^31 + 16 + 2, so the first section is disabled, the second
            // enabled, and FormatBrowseFlags receives bits 2 and 16.
            section[StringTable.Get(-1177854941)] = ((num & 1073741824L) == 1073741824L);
            text = StringTable.Get(-1177859752) + section[StringTable.Get(-1177854941)].ToString();
            result.Key = text;
            result.Kind = ResultStatus.OK_CMD_EXECUTED;
            list.Add(result);
        } catch (Exception ex) {
            text = string.Format(StringTable.Get(-1177859769), job.Description, (project == null) ? string.Empty : project.Alias, ex.ToString());
            result.Key = text;
            result.Value = ex;
            result.Kind = ResultStatus.EXCEPTION;
            list.Add(result);
            this.WriteLog(text);
        }
        // A fresh Setting is needed because the first one is already in list.
        result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177859696);
        try {
            Microsoft.Web.Administration.ConfigurationSection section2 = this.GetSection(serverManager, StringTable.Get(-1177859839), path, false);
            section2[StringTable.Get(-1177854941)] = ((num & 2147483648L) == 2147483648L);
            section2[StringTable.Get(-1177855786)] = this.FormatBrowseFlags(num);
            text = StringTable.Get(-1177859880) + section2[StringTable.Get(-1177854941)].ToString();
            text = text + StringTable.Get(-1177859892) + section2[StringTable.Get(-1177855786)].ToString();
            result.Key = text;
            result.Kind = ResultStatus.OK_CMD_EXECUTED;
            list.Add(result);
        } catch (Exception ex2) {
            text = string.Format(StringTable.Get(-1177859905), job.Description, (project == null) ? string.Empty : project.Alias, ex2.ToString());
            result.Key = text;
            result.Value = ex2;
            result.Kind = ResultStatus.EXCEPTION;
            list.Add(result);
            this.WriteLog(text);
        }
        return list;
    }

    /// <summary>
    /// Parses a 'mode,value' string, project.Detail or job.Source when project is null, and writes
    /// cache settings into a child of one section at path. One mode stores value as text; every
    /// other accepted mode reads value as a hexadecimal number of seconds for a TimeSpan attribute.
    /// Strings with fewer than two parts, or a mode not found in the accepted list, change nothing
    /// and leave the result UNEXPECTED_CATCH with its default Key.
    /// </summary>
    private Setting ApplyClientCache(Microsoft.Web.Administration.ServerManager serverManager, JobConfig job, ProjectConfig project, string path) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177859955);
        string text = StringTable.Get(-1177859984);
        string text2 = (project == null) ? job.Source : project.Detail;
        string[] array = text2.Split(new char[] {
            ','
        });
        try {
            if (array.Length >= 2) {
                string mode = array[0].Trim().ToUpper();
                string text3 = array[1].Trim();
                // Acceptance is a substring test of the upper-cased mode against one table entry,
                // not an exact match.
                if (StringTable.Get(-1177859998).IndexOf(mode) != -1) {
                    Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177860005), path, false);
                    Microsoft.Web.Administration.ConfigurationElement childElement = section.GetChildElement(StringTable.Get(-1177860048));
                    // The mode attribute gets one of two table values depending on the mode; the
                    // attribute written next depends on the same test.
                    childElement[StringTable.Get(-1177860062)] = (mode == StringTable.Get(-1177860087) ? StringTable.Get(-1177847823) : StringTable.Get(-1177860095));
                    if (mode == StringTable.Get(-1177860087)) {
                        childElement[StringTable.Get(-1177847838)] = text3;
                        text = StringTable.Get(-1177847852) + text3;
                    } else {
                        ulong num = 0UL;
                        try {
                            // Base 16: 'A8C0' is 43200 seconds, 12 hours. Text that does not parse
                            // falls back to 5184000 seconds, 60 days.
                            num = Convert.ToUInt64(text3, 16);
                        } catch {
                            num = 5184000UL;
                        }
                        childElement[StringTable.Get(-1177847869)] = TimeSpan.FromSeconds(num);
                        text = StringTable.Get(-1177847852) + TimeSpan.FromSeconds(num).ToString();
                    }
                    result.Kind = ResultStatus.OK_CMD_EXECUTED;
                    text = StringTable.Get(-1177847892) + childElement[StringTable.Get(-1177860062)].ToString() + text;
                }
            }
            result.Key = text;
        } catch (Exception ex) {
            text = string.Format(StringTable.Get(-1177847928), job.Description, (project == null) ? string.Empty : project.Alias, ex.ToString());
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = text;
            result.Value = ex;
            this.WriteLog(text);
        }
        return result;
    }

    /// <summary>
    /// Enables one section at path and adds one entry per comma-separated name from
    /// project.Hostname, or job.Reference when project is null. flag picks where the section is
    /// read: true for the web.config at path only, false for the applicationHost location with
    /// web.config as fallback. Which of three ways the names are added depends on
    /// project.IsEnabled, or job.IsHidden without a project, and on job.IsPaused.
    /// </summary>
    private Setting ApplyDefaultDocumentFiles(Microsoft.Web.Administration.ServerManager serverManager, JobConfig job, ProjectConfig project, string path, bool flag) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177847963);
        string text = StringTable.Get(-1177856458);
        string values = (project == null) ? job.Reference : project.Hostname;
        bool flag2 = (project == null) ? job.IsHidden : project.IsEnabled;
        try {
            Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177859711), path, flag);
            // A null section from GetSection skips all edits and still returns the result with its
            // default Key.
            if (section != null) {
                section[StringTable.Get(-1177854941)] = true;
                Microsoft.Web.Administration.ConfigurationElementCollection collection = section.GetCollection(StringTable.Get(-1177847977));
                string[] array = values.Trim().Split(new char[] {
                    ','
                });
                if (array.Length > 0) {
                    text = string.Empty;
                    // First way: an element of a second tag is added before the names, then every
                    // name is added with no duplicate check.
                    if (flag2) {
                        Microsoft.Web.Administration.ConfigurationElement configurationElement = collection.CreateElement(StringTable.Get(-1177847997));
                        collection.Add(configurationElement);
                        text = StringTable.Get(-1177848001);
                        foreach (string text2 in array) {
                            Microsoft.Web.Administration.ConfigurationElement configurationElement2 = collection.CreateElement(StringTable.Get(-1177861652));
                            configurationElement2[StringTable.Get(-1177848036)] = text2.Trim();
                            collection.Add(configurationElement2);
                            text = text + text2.Trim() + StringTable.Get(-1177854049);
                        }
                    } else if (job.IsPaused) {
                        text += StringTable.Get(-1177848056);
                        foreach (string text3 in array) {
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration = collection;
                            string text4 = StringTable.Get(-1177861652);
                            string text5 = StringTable.Get(-1177848036);
                            string value = text3.Trim();
                            if (this.FindElement(collectionConfiguration, text4, new string[] {
                                text5,
                                value
                            }) == null) {
                                Microsoft.Web.Administration.ConfigurationElement configurationElement3 = collection.CreateElement(StringTable.Get(-1177861652));
                                configurationElement3[StringTable.Get(-1177848036)] = text3.Trim();
                                collection.Add(configurationElement3);
                                text = text + text3.Trim() + StringTable.Get(-1177854049);
                            }
                        }
                    } else {
                        // Third way: the extra element is added first, as in the first way, with a
                        // different summary prefix, and every name is added without a duplicate
                        // check.
                        Microsoft.Web.Administration.ConfigurationElement configurationElement4 = collection.CreateElement(StringTable.Get(-1177847997));
                        collection.Add(configurationElement4);
                        text += StringTable.Get(-1177848082);
                        foreach (string text6 in array) {
                            Microsoft.Web.Administration.ConfigurationElement configurationElement5 = collection.CreateElement(StringTable.Get(-1177861652));
                            configurationElement5[StringTable.Get(-1177848036)] = text6.Trim();
                            collection.Add(configurationElement5);
                            text = text + text6.Trim() + StringTable.Get(-1177854049);
                        }
                    }
                    if (text != string.Empty) {
                        result.Kind = ResultStatus.OK_CMD_EXECUTED;
                        // Drops the last character of the summary, then puts a prefix in front.
                        text = text.Substring(0, text.Length - 1);
                        text = StringTable.Get(-1177848109) + text;
                    } else {
                        text = StringTable.Get(-1177848132);
                    }
                }
            }
            result.Key = text;
        } catch (Exception ex) {
            text = string.Format(StringTable.Get(-1177848176), job.Description, (project == null) ? string.Empty : project.Alias, ex.ToString());
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = text;
            result.Value = ex;
            this.WriteLog(text);
        }
        return result;
    }

    /// <summary>
    /// Enables one section at path and fills it from a comma-separated string, project.Comment or
    /// job.Owner when project is null. The first part is a destination and the later parts are
    /// option keywords: two keywords switch boolean attributes when present, and a third or fourth
    /// keyword selects one of two values for another attribute, with a default value when neither
    /// appears. A single-part string sets only the destination.
    /// </summary>
    private Setting ApplyHttpRedirect(Microsoft.Web.Administration.ServerManager serverManager, JobConfig job, ProjectConfig project, string path) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177848209);
        string text = StringTable.Get(-1177848237);
        string text2 = (project == null) ? job.Owner : project.Comment;
        string text3 = string.Empty;
        try {
            Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177848268), path, false);
            if (section != null) {
                section[StringTable.Get(-1177854941)] = true;
                string[] array = text2.Split(new char[] {
                    ','
                });
                if (array.Length >= 2) {
                    section[StringTable.Get(-1177848312)] = array[0].Trim();
                    bool value;
                    // The keyword tests trim each part, ignore case and include the first part, so
                    // a destination spelled like a keyword also switches its attribute.
                    value = Array.Exists<string>(array, MatchesFirstOption);
                    section[StringTable.Get(-1177848326)] = value;
                    value = Array.Exists<string>(array, MatchesSecondOption);
                    section[StringTable.Get(-1177848351)] = value;
                    // The third keyword wins over the fourth when both appear; only when it is
                    // absent is the fourth looked for.
                    text3 = Array.Find<string>(array, MatchesThirdOption);
                    if (string.IsNullOrEmpty(text3)) {
                        text3 = Array.Find<string>(array, MatchesFourthOption);
                        if (string.IsNullOrEmpty(text3)) {
                            text3 = StringTable.Get(-1177848367);
                        } else {
                            text3 = StringTable.Get(-1177848371);
                        }
                    } else {
                        text3 = StringTable.Get(-1177848387);
                    }
                    section[StringTable.Get(-1177848403)] = text3;
                } else if (array.Length == 1) {
                    section[StringTable.Get(-1177848312)] = array[0].Trim();
                }
                result.Kind = ResultStatus.OK_CMD_EXECUTED;
                // The summary reads text3, which stays empty for a one-part string.
                text = StringTable.Get(-1177848426) + text3 + StringTable.Get(-1177848465) + array[0].Trim();
            }
            result.Key = text;
        } catch (Exception ex) {
            text = string.Format(StringTable.Get(-1177848490), job.Description, (project == null) ? string.Empty : project.Alias, ex.ToString());
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = text;
            result.Value = ex;
            this.WriteLog(text);
        }
        return result;
    }

    /// <summary>
    /// Returns true when any element's attributeName value, as text, equals vlr trimmed, ignoring
    /// case; a null collection yields false. Stored values are not trimmed, so ' x' does not match
    /// 'x'. Each element must carry a non-null value for attributeName, because ToString is called
    /// on it directly.
    /// </summary>
    private bool ContainsAttributeValue(Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration, string attributeName, string vlr) {
        bool result = false;
        if (collectionConfiguration != null) {
            string text = vlr.Trim();
            foreach (Microsoft.Web.Administration.ConfigurationElement configurationElement in collectionConfiguration) {
                string text2 = configurationElement[attributeName].ToString();
                if (text2.Equals(text, StringComparison.OrdinalIgnoreCase)) {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the named section for strPath from one of two places. With flag3 true only the
    /// web.config for that path is used. With flag3 false the applicationHost file is read with
    /// strPath as location path, and the web.config is tried only when that returns null. The
    /// section belongs to serverManager, so edits are saved only when that instance is committed.
    /// </summary>
    private Microsoft.Web.Administration.ConfigurationSection GetSection(Microsoft.Web.Administration.ServerManager serverManager, string moduleSectionName, string strPath, bool flag3) {
        Microsoft.Web.Administration.Configuration configuration = null;
        Microsoft.Web.Administration.ConfigurationSection result = null;
        if (flag3) {
            configuration = serverManager.GetWebConfiguration(strPath);
            if (configuration != null) {
                result = configuration.GetSection(moduleSectionName);
            }
        } else {
            configuration = serverManager.GetApplicationHostConfiguration();
            result = configuration.GetSection(moduleSectionName, strPath);
            if (result == null) {
                configuration = serverManager.GetWebConfiguration(strPath);
                if (configuration != null) {
                    result = configuration.GetSection(moduleSectionName);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the first element whose tag name equals elementName and whose attributes all match
    /// arrNamValPairs, read as name, value, name, value; both comparisons ignore case. An attribute
    /// whose value is null matches only a null expected value. arrNamValPairs must have even
    /// length, since each name reads the slot after it, and an empty array matches the first
    /// element with the tag.
    /// </summary>
    private Microsoft.Web.Administration.ConfigurationElement FindElement(Microsoft.Web.Administration.ConfigurationElementCollection cecMonitors, string elementName, string[] arrNamValPairs) {
        foreach (Microsoft.Web.Administration.ConfigurationElement configurationElement in cecMonitors) {
            if (string.Equals(configurationElement.ElementTagName, elementName, StringComparison.OrdinalIgnoreCase)) {
                bool flag = true;
                for (int i = 0; i < arrNamValPairs.Length; i += 2) {
                    object attributeValue = configurationElement.GetAttributeValue(arrNamValPairs[i]);
                    string text = null;
                    if (attributeValue != null) {
                        text = attributeValue.ToString();
                    }
                    if (!string.Equals(text, arrNamValPairs[i + 1], StringComparison.OrdinalIgnoreCase)) {
                        flag = false;
                        break;
                    }
                }
                if (flag) {
                    return configurationElement;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Applies site-level settings from job at path job.Description within one ServerManager and
    /// one final commit, and returns one Setting per applied option plus a closing OK entry. Each
    /// block runs only when its job field is set, except the last section, which is always written
    /// with IsVerbose and IsDirty. Unlike ApplySiteConfiguration, an exception in any block ends
    /// the call: nothing is committed and one EXCEPTION entry follows the ones collected so far.
    /// </summary>
    public List<Setting> ApplyAllSiteSettings(JobConfig job) {
        List<Setting> list = new List<Setting>();
        Setting result = null;
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                if (job.Reference != string.Empty) {
                    // Tries the applicationHost location first and web.config second, the reverse
                    // of ApplySiteConfiguration's order.
                    result = this.ApplyDefaultDocumentFiles(serverManager, job, (ProjectConfig)null, job.Description, false);
                    if (result.Kind == ResultStatus.EXCEPTION) {
                        result = this.ApplyDefaultDocumentFiles(serverManager, job, (ProjectConfig)null, job.Description, true);
                    }
                    list.Add(result);
                }
                if (job.IsCompressed) {
                    Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177848542), job.Description, false);
                    // A null section skips this block with no entry in the list.
                    if (section != null) {
                        result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
                        section[StringTable.Get(-1177848571)] = StringTable.Get(-1177848596);
                        section[StringTable.Get(-1177848615)] = true;
                        result.Key = StringTable.Get(-1177848617);
                        result.Note = StringTable.Get(-1177858551);
                        list.Add(result);
                    }
                }
                // Same bit layout that EnableLogSections reads from project.Priority: bits 1, 2,
                // 16 and 4 each enable one section, and bit 1 also sets or clears the credential
                // attributes.
                if (job.Revision > 0) {
                    if ((job.Revision & 1) == 1) {
                        Microsoft.Web.Administration.Configuration applicationHostConfiguration = serverManager.GetApplicationHostConfiguration();
                        Microsoft.Web.Administration.ConfigurationSection section2 = applicationHostConfiguration.GetSection(StringTable.Get(-1177859145), job.Description);
                        section2[StringTable.Get(-1177854941)] = true;
                        result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
                        if (job.IsReady) {
                            section2[StringTable.Get(-1177861255)] = string.Empty;
                            result.Key = StringTable.Get(-1177848654);
                        } else {
                            string value = job.GetName();
                            string value2 = job.GetLabel();
                            section2[StringTable.Get(-1177861255)] = value;
                            section2[StringTable.Get(-1177861272)] = value2;
                            result.Key = StringTable.Get(-1177848686);
                        }
                        result.Note = StringTable.Get(-1177858551);
                        list.Add(result);
                    }
                    if ((job.Revision & 2) == 2) {
                        Microsoft.Web.Administration.Configuration applicationHostConfiguration2 = serverManager.GetApplicationHostConfiguration();
                        Microsoft.Web.Administration.ConfigurationSection section3 = applicationHostConfiguration2.GetSection(StringTable.Get(-1177859280), job.Description);
                        section3[StringTable.Get(-1177854941)] = true;
                        result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
                        result.Key = StringTable.Get(-1177848708);
                        result.Note = StringTable.Get(-1177858551);
                        list.Add(result);
                    }
                    if ((job.Revision & 16) == 16) {
                        Microsoft.Web.Administration.Configuration applicationHostConfiguration3 = serverManager.GetApplicationHostConfiguration();
                        Microsoft.Web.Administration.ConfigurationSection section4 = applicationHostConfiguration3.GetSection(StringTable.Get(-1177859360), job.Description);
                        section4[StringTable.Get(-1177854941)] = true;
                        result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
                        result.Key = StringTable.Get(-1177848734);
                        result.Note = StringTable.Get(-1177858551);
                        list.Add(result);
                    }
                    if ((job.Revision & 4) == 4) {
                        Microsoft.Web.Administration.Configuration applicationHostConfiguration4 = serverManager.GetApplicationHostConfiguration();
                        Microsoft.Web.Administration.ConfigurationSection section5 = applicationHostConfiguration4.GetSection(StringTable.Get(-1177859438), job.Description);
                        section5[StringTable.Get(-1177854941)] = true;
                        result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
                        result.Key = StringTable.Get(-1177848759);
                        result.Note = StringTable.Get(-1177858551);
                        list.Add(result);
                    }
                }
                // Finds the site's own element by name in a site collection section; when
                // FindElement returns null, this block adds nothing.
                if (!string.IsNullOrEmpty(job.Title)) {
                    Microsoft.Web.Administration.Configuration applicationHostConfiguration5 = serverManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection section6 = applicationHostConfiguration5.GetSection(StringTable.Get(-1177848783));
                    Microsoft.Web.Administration.ConfigurationElementCollection collection = section6.GetCollection();
                    Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration = collection;
                    string text = StringTable.Get(-1177858551);
                    string text2 = StringTable.Get(-1177848812);
                    string value2 = job.Description;
                    Microsoft.Web.Administration.ConfigurationElement configurationElement = this.FindElement(collectionConfiguration, text, new string[] {
                        text2,
                        value2
                    });
                    if (configurationElement != null) {
                        Microsoft.Web.Administration.ConfigurationElement childElement = configurationElement.GetChildElement(StringTable.Get(-1177854905));
                        childElement[StringTable.Get(-1177854993)] = job.Title;
                        // GetLogPeriod maps job.Priority 0 to 4 onto a period entry, and any other
                        // value onto the same entry as 1.
                        childElement[StringTable.Get(-1177855232)] = this.GetLogPeriod(job.Priority);
                        childElement[StringTable.Get(-1177855153)] = StringTable.Get(-1177848817);
                        childElement[StringTable.Get(-1177854941)] = true;
                        result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
                        result.Key = string.Format(StringTable.Get(-1177849036), job.Title, this.GetLogPeriod(job.Priority));
                        result.Note = StringTable.Get(-1177858551);
                        list.Add(result);
                    }
                }
                // Any one of three limits triggers the block, and each attribute is then written
                // only when its own value is above zero.
                if (job.Retries > 0 || job.StartTicks > 0L || job.ByteCount > 0L) {
                    Microsoft.Web.Administration.Configuration applicationHostConfiguration6 = serverManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection section7 = applicationHostConfiguration6.GetSection(StringTable.Get(-1177848783));
                    Microsoft.Web.Administration.ConfigurationElementCollection collection2 = section7.GetCollection();
                    Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration2 = collection2;
                    string text3 = StringTable.Get(-1177858551);
                    string text4 = StringTable.Get(-1177848812);
                    string value2 = job.Description;
                    Microsoft.Web.Administration.ConfigurationElement configurationElement2 = this.FindElement(collectionConfiguration2, text3, new string[] {
                        text4,
                        value2
                    });
                    if (configurationElement2 != null) {
                        Microsoft.Web.Administration.ConfigurationElement childElement2 = configurationElement2.GetChildElement(StringTable.Get(-1177849058));
                        if (job.StartTicks > 0L) {
                            childElement2[StringTable.Get(-1177849077)] = job.StartTicks;
                        }
                        if (job.ByteCount > 0L) {
                            childElement2[StringTable.Get(-1177860461)] = job.ByteCount;
                        }
                        if (job.Retries > 0) {
                            // Retries is read as a number of seconds for this TimeSpan, e.g. 120
                            // gives 00:02:00.
                            childElement2[StringTable.Get(-1177849090)] = TimeSpan.FromSeconds(job.Retries);
                        }
                        if (job.Retries > 0 || job.ByteCount > 0L || job.StartTicks > 0L) {
                            result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
                            result.Key = string.Format(StringTable.Get(-1177849114), job.StartTicks, job.ByteCount, job.Retries);
                            result.Note = StringTable.Get(-1177858551);
                            list.Add(result);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(job.Owner)) {
                    result = this.ApplyHttpRedirect(serverManager, job, (ProjectConfig)null, job.Description);
                    list.Add(result);
                }
                if (!string.IsNullOrEmpty(job.Source)) {
                    result = this.ApplyClientCache(serverManager, job, (ProjectConfig)null, job.Description);
                    list.Add(result);
                }
                if (job.Depth > 0) {
                    result = this.ApplyFlagSetting(serverManager, job, (ProjectConfig)null, job.Description);
                    list.Add(result);
                }
                if (job.MaxBytes > 0L) {
                    List<Setting> list2 = this.ApplyDocumentAndBrowseSettings(serverManager, job, (ProjectConfig)null, job.Description);
                    if (list2.Count > 0) {
                        list.AddRange(list2);
                    }
                }
                if (job.IsLocked || job.Timeout > 0) {
                    Microsoft.Web.Administration.ConfigurationSection section8 = this.GetSection(serverManager, StringTable.Get(-1177849192), job.Description, false);
                    // Comment is written only inside this block, so it is ignored unless IsLocked
                    // or Timeout is set.
                    if (!string.IsNullOrEmpty(job.Comment)) {
                        section8[StringTable.Get(-1177849213)] = job.Comment;
                        result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
                        result.Key = StringTable.Get(-1177849240) + job.Comment;
                        result.Note = StringTable.Get(-1177858551);
                        list.Add(result);
                    }
                    Microsoft.Web.Administration.ConfigurationElement childElement3 = section8.GetChildElement(StringTable.Get(-1177849258));
                    // IsLocked is written on each pass through this block, so false is stored
                    // explicitly.
                    childElement3[StringTable.Get(-1177849276)] = job.IsLocked;
                    if (job.Timeout > 0) {
                        // Timeout is read as minutes, e.g. 20 gives 00:20:00.
                        childElement3[StringTable.Get(-1177849300)] = TimeSpan.FromMinutes(job.Timeout);
                        result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
                        result.Key = StringTable.Get(-1177849318) + job.Timeout.ToString();
                        result.Note = StringTable.Get(-1177858551);
                        list.Add(result);
                    }
                }
                // This write has no condition, so every run stores both flags, false included.
                Microsoft.Web.Administration.ConfigurationSection section9 = this.GetSection(serverManager, StringTable.Get(-1177849192), job.Description, false);
                section9[StringTable.Get(-1177849352)] = job.IsVerbose;
                section9[StringTable.Get(-1177849376)] = job.IsDirty;
                result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
                result.Key = string.Format(StringTable.Get(-1177849390), job.IsDirty, job.IsVerbose);
                result.Note = StringTable.Get(-1177858551);
                list.Add(result);
                if (job.Version > 0) {
                    Microsoft.Web.Administration.ConfigurationElement childElement4 = section9.GetChildElement(StringTable.Get(-1177849058));
                    // Version is read as a number of seconds for this TimeSpan.
                    childElement4[StringTable.Get(-1177849439)] = TimeSpan.FromSeconds(job.Version);
                    result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
                    result.Key = StringTable.Get(-1177849451) + job.Version.ToString();
                    result.Note = StringTable.Get(-1177858551);
                    list.Add(result);
                }
                // The single commit for every block above; nothing in this method is saved before
                // it.
                serverManager.CommitChanges();
            }
            result = new Setting(ResultStatus.OK_CMD_EXECUTED, string.Empty, null, string.Empty);
            result.Key = StringTable.Get(-1177849475);
            list.Add(result);
        } catch (Exception ex) {
            result = new Setting(ResultStatus.EXCEPTION, string.Empty, null, string.Empty);
            result.Key = ex.ToString();
            result.Value = ex;
            list.Add(result);
        }
        return list;
    }

    /// <summary>
    /// Builds a flags string from one table entry per set bit, in the fixed order 2, 16, 32, 8, 4,
    /// and drops the final character of the joined text. Example: 18 sets bits 2 and 16, so two
    /// pieces are joined. No set bit gives the default entry instead, and higher bits such as 2^30
    /// and 2^31 are ignored here.
    /// </summary>
    private string FormatBrowseFlags(long lValue) {
        string text = string.Empty;
        if ((lValue & 2L) == 2L) {
            text += StringTable.Get(-1177849532);
        }
        if ((lValue & 16L) == 16L) {
            text += StringTable.Get(-1177849552);
        }
        if ((lValue & 32L) == 32L) {
            text += StringTable.Get(-1177849567);
        }
        if ((lValue & 8L) == 8L) {
            text += StringTable.Get(-1177849583);
        }
        if ((lValue & 4L) == 4L) {
            text += StringTable.Get(-1177849587);
        }
        if (text == string.Empty) {
            text = StringTable.Get(-1177856458);
        } else {
            text = text.Substring(0, text.Length - 1);
        }
        return text;
    }

    /// <summary>
    /// Same scheme for access flags: bits 8, 32, 64, 128 and 256 each add an entry in that order,
    /// the last character of the joined text is dropped, and no matching bit leaves the default
    /// entry. Example: 72 = 64 + 8 gives two pieces; bits such as 1 or 16 add nothing.
    /// </summary>
    private string FormatAccessFlags(int lValue) {
        string text = StringTable.Get(-1177856458);
        string text2 = string.Empty;
        if ((lValue & 8) == 8) {
            text2 = StringTable.Get(-1177849607);
        }
        if ((lValue & 32) == 32) {
            text2 += StringTable.Get(-1177849612);
        }
        if ((lValue & 64) == 64) {
            text2 += StringTable.Get(-1177849636);
        }
        if ((lValue & 128) == 128) {
            text2 += StringTable.Get(-1177849662);
        }
        if ((lValue & 256) == 256) {
            text2 += StringTable.Get(-1177849676);
        }
        if (text2 != string.Empty) {
            text = text2.Substring(0, text2.Length - 1);
        }
        return text;
    }

    /// <summary>
    /// Maps 0 to 4 onto five period entries; every other value, negative ones included, gets the
    /// same entry as 1.
    /// </summary>
    private string GetLogPeriod(int value) {
        string text = StringTable.Get(-1177849694);
        switch (value) {
        case 0:
            text = StringTable.Get(-1177849698);
            break;
        case 1:
            text = StringTable.Get(-1177849694);
            break;
        case 2:
            text = StringTable.Get(-1177849716);
            break;
        case 3:
            text = StringTable.Get(-1177849735);
            break;
        case 4:
            text = StringTable.Get(-1177849737);
            break;
        }
        return text;
    }

    /// <summary>
    /// Adds one element per entry in project.Keywords, or job.Tags when project is null, to a
    /// collection at the site path or at site, separator and Alias. Each entry splits into at most
    /// four comma parts: a name, a file path, an access code and a fourth value that defaults to a
    /// table entry when only three parts are given. An entry is added only when its file exists and
    /// no element already holds the same prefixed name; the result is OK_CMD_EXECUTED only when at
    /// least one element was added, otherwise it stays NOT_AVAILABLE.
    /// </summary>
    public Setting ApplyDefaultDocuments(JobConfig job, ProjectConfig project) {
        Setting result = new Setting(ResultStatus.NOT_AVAILABLE, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177849756);
        result.Key = StringTable.Get(-1177856458);
        List<string> list = (project != null) ? project.Keywords : job.Tags;
        string text = string.Empty;
        int num = 0;
        string text2 = string.Empty;
        try {
            if (list.Count > 0) {
                using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                    text2 = job.Description;
                    if (project != null) {
                        text2 = text2 + StringTable.Get(-1177854140) + project.Alias;
                    }
                    Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177849770), text2, false);
                    Microsoft.Web.Administration.ConfigurationElementCollection collection = section.GetCollection();
                    foreach (string text3 in list) {
                        string[] array = text3.Split(new char[] {
                            ','
                        }, 4);
                        if (array.Length == 3) {
                            Array.Resize<string>(ref array, 4);
                            array[3] = StringTable.Get(-1177861697);
                        }
                        // Entries with fewer than three parts are skipped silently.
                        if (array.Length >= 4) {
                            string text4 = array[0].Trim();
                            string text5 = array[1].Trim();
                            string text6 = array[2].Trim();
                            string text7 = array[3].Trim();
                            // File.Exists runs on this machine, so the path must be valid here; a
                            // missing file skips the entry without a log line.
                            if (File.Exists(text5) && !this.ContainsAttributeValue(collection, StringTable.Get(-1177849802), StringTable.Get(-1177861697) + text4)) {
                                Microsoft.Web.Administration.ConfigurationElement configurationElement = collection.CreateElement(StringTable.Get(-1177861652));
                                configurationElement[StringTable.Get(-1177848812)] = StringTable.Get(-1177849823) + text4;
                                configurationElement[StringTable.Get(-1177849802)] = StringTable.Get(-1177861697) + text4;
                                configurationElement[StringTable.Get(-1177849828)] = text7;
                                configurationElement[StringTable.Get(-1177849833)] = text5;
                                string extension = Path.GetExtension(text5);
                                string text8 = StringTable.Get(-1177845763);
                                // The extension, dot included, is looked for anywhere inside one
                                // table entry ignoring case; a match switches the module value to
                                // the second entry.
                                if (!string.IsNullOrEmpty(extension) && StringTable.Get(-1177845777).IndexOf(extension, StringComparison.OrdinalIgnoreCase) != -1) {
                                    text8 = StringTable.Get(-1177845804);
                                }
                                configurationElement[StringTable.Get(-1177845820)] = text8;
                                // The access code goes through GetHandlerAccess before being
                                // stored.
                                configurationElement[StringTable.Get(-1177845838)] = this.GetHandlerAccess(text6);
                                // Inserted at index 0, so new elements come before older ones.
                                collection.AddAt(0, configurationElement);
                                num++;
                                this.WriteLog(string.Format(StringTable.Get(-1177845850), new object[] {
                                    job.Description,
                                    text4,
                                    text5,
                                    text7
                                }));
                            }
                        }
                    }
                    text = string.Format(StringTable.Get(-1177845901), job.Description, num);
                    // The commit runs even when nothing was added.
                    serverManager.CommitChanges();
                    if (num > 0) {
                        result.Kind = ResultStatus.OK_CMD_EXECUTED;
                        result.Key = text;
                    }
                }
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.ToString();
            result.Value = ex;
            this.WriteLog(StringTable.Get(-1177845931) + text2 + StringTable.Get(-1177845953) + ex.ToString());
        }
        return result;
    }

    /// <summary>
    /// Adds elements built from four-part comma entries in project.Names.Names, or
    /// job.Diagnostics.Names without a project, to a collection at the site path or at site plus
    /// alias. The first two parts are converted with Convert.ToUInt32 and Convert.ToInt32, so a
    /// non-numeric part throws and the outer catch returns EXCEPTION with nothing saved. With
    /// job.IsPaused, an existing element with the same first and second values is removed and
    /// replaced; otherwise an entry whose first value already exists is skipped.
    /// </summary>
    public Setting ApplyDirectoryBrowseSettings(JobConfig job, ProjectConfig project) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Key = StringTable.Get(-1177856458);
        result.Note = StringTable.Get(-1177845984);
        List<string> list = (project != null) ? project.Names.Names : job.Diagnostics.Names;
        string text = string.Empty;
        string text2 = string.Empty;
        try {
            if (list.Count > 0) {
                using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                    int num = 0;
                    text2 = job.Description;
                    if (project != null) {
                        text2 = text2 + StringTable.Get(-1177854140) + project.Alias;
                    }
                    Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177845998), text2, false);
                    Microsoft.Web.Administration.ConfigurationElementCollection collection = section.GetCollection();
                    foreach (string text3 in list) {
                        string[] array = text3.Split(new char[] {
                            ','
                        });
                        if (array.Length >= 4) {
                            string text4 = array[0].Trim();
                            string text5 = array[1].Trim();
                            // One spelling of the second part is swapped for another entry before
                            // conversion.
                            if (text5 == StringTable.Get(-1177861697)) {
                                text5 = StringTable.Get(-1177846028);
                            }
                            string text6 = array[2].Trim();
                            string text7 = array[3].Trim();
                            // Paused jobs pass this test even for existing first values, which is
                            // what lets the replacement below run.
                            if (!this.ContainsAttributeValue(collection, StringTable.Get(-1177846035), text4) || job.IsPaused) {
                                Microsoft.Web.Administration.ConfigurationElement configurationElement = collection.CreateElement(StringTable.Get(-1177846050));
                                configurationElement[StringTable.Get(-1177846035)] = Convert.ToUInt32(text4);
                                configurationElement[StringTable.Get(-1177846070)] = Convert.ToInt32(text5);
                                configurationElement[StringTable.Get(-1177849802)] = text7;
                                if (text6 != null) {
                                    // The third part selects one of two values for one attribute;
                                    // any other text leaves that attribute unset.
                                    if (text6 == StringTable.Get(-1177846082)) {
                                        configurationElement[StringTable.Get(-1177846109)] = StringTable.Get(-1177846122);
                                    } else if (text6 == StringTable.Get(-1177846103)) {
                                        configurationElement[StringTable.Get(-1177846109)] = StringTable.Get(-1177846143);
                                    }
                                }
                                try {
                                    // Removal needs both the first and second values to match; an
                                    // element with the same first value but a different second
                                    // value stays, and the new one is added next to it. num2
                                    // counts elements up to the match so RemoveAt drops that one.
                                    if (job.IsPaused && this.ContainsAttributeValue(collection, StringTable.Get(-1177846035), text4)) {
                                        bool flag = false;
                                        int num2 = 0;
                                        foreach (Microsoft.Web.Administration.ConfigurationElement configurationElement2 in collection) {
                                            if (((object)configurationElement2.Attributes[StringTable.Get(-1177846035)].Value).ToString().Equals(text4, StringComparison.OrdinalIgnoreCase) && ((object)configurationElement2.Attributes[StringTable.Get(-1177846070)].Value).ToString().Equals(text5, StringComparison.OrdinalIgnoreCase)) {
                                                flag = true;
                                                break;
                                            }
                                            num2++;
                                        }
                                        if (flag) {
                                            collection.RemoveAt(num2);
                                        }
                                    }
                                    collection.AddAt(0, configurationElement);
                                } catch (Exception ex) {
                                    // Exceptions whose text contains one table entry are
                                    // swallowed; the entry is then still logged and counted even
                                    // though AddAt may not have completed.
                                    if (ex.ToString().IndexOf(StringTable.Get(-1177846158)) == -1) {
                                        throw ex;
                                    }
                                }
                                this.WriteLog(string.Format(StringTable.Get(-1177846194), job.Description, text4, text7));
                                num++;
                            }
                        }
                    }
                    text = string.Format(StringTable.Get(-1177846234), job.Description, num);
                    serverManager.CommitChanges();
                    if (num > 0) {
                        result.Kind = ResultStatus.OK_CMD_EXECUTED;
                        result.Key = text;
                    }
                }
            }
        } catch (Exception ex2) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex2.ToString();
            result.Value = ex2;
            this.WriteLog(StringTable.Get(-1177846266) + text2 + StringTable.Get(-1177846301) + ex2.ToString());
        }
        return result;
    }

    /// <summary>
    /// Adds 'first,second' entries from project.Paths.Paths, or job.Backoff.Paths, to a collection
    /// at the site path or at site plus alias, skipping any whose cleaned first part is already
    /// present. One substring is removed from the first part before use. Unlike its neighbours it
    /// reports OK_CMD_EXECUTED whenever the loop finishes, with the count in Key even when that
    /// count is 0.
    /// </summary>
    public Setting ApplyHttpErrorSettings(JobConfig job, ProjectConfig project) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177846317);
        result.Key = StringTable.Get(-1177856458);
        string text = string.Empty;
        int num = 0;
        string text2 = string.Empty;
        List<string> hsts = (project != null) ? project.Paths.Paths : job.Backoff.Paths;
        try {
            if (hsts.Count > 0) {
                using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                    text2 = job.Description;
                    if (project != null) {
                        text2 = text2 + StringTable.Get(-1177854140) + project.Alias;
                    }
                    // Uses the same section name whose child element ApplyClientCache writes.
                    Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177860005), text2, false);
                    Microsoft.Web.Administration.ConfigurationElementCollection collection = section.GetCollection();
                    foreach (string text3 in hsts) {
                        string[] array = text3.Split(new char[] {
                            ','
                        });
                        // Entries without a comma are skipped; parts after the second are ignored.
                        if (array.Length >= 2) {
                            text = array[0].Trim().Replace(StringTable.Get(-1177846322), string.Empty);
                            if (!this.ContainsAttributeValue(collection, StringTable.Get(-1177846330), text)) {
                                Microsoft.Web.Administration.ConfigurationElement configurationElement = collection.CreateElement(StringTable.Get(-1177846358));
                                configurationElement[StringTable.Get(-1177846330)] = text;
                                configurationElement[StringTable.Get(-1177846376)] = array[1].Trim();
                                collection.AddAt(0, configurationElement);
                                num++;
                                this.WriteLog(string.Format(StringTable.Get(-1177846377), job.Description, text, array[1].Trim()));
                            }
                        }
                    }
                    serverManager.CommitChanges();
                    result.Kind = ResultStatus.OK_CMD_EXECUTED;
                    result.Key = StringTable.Get(-1177846409) + num.ToString();
                }
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.ToString();
            result.Value = ex;
            this.WriteLog(StringTable.Get(-1177846448) + text2 + StringTable.Get(-1177846301) + ex.ToString());
        }
        return result;
    }

    /// <summary>
    /// Adds 'name:value' entries to a named collection inside one section at the site path or at
    /// site plus alias. Entries with no colon are skipped, and only the text between the first and
    /// second colon becomes the value, e.g. 'A: b:c' gives name 'A' and value 'b'. Names already
    /// present, compared trimmed and ignoring case, are not added again, and OK_CMD_EXECUTED is
    /// reported only when at least one entry was added.
    /// </summary>
    public Setting ApplyRequestLimits(JobConfig job, ProjectConfig project) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177846458);
        result.Key = StringTable.Get(-1177856458);
        int num = 0;
        string text = string.Empty;
        try {
            // The gate tests the list that gets applied: project.Tags when project is set, else
            // job.Clock.
            if (((project != null) ? project.Tags.Tags : job.Clock.Tags).Count > 0) {
                using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                    text = job.Description;
                    if (project != null) {
                        text = text + StringTable.Get(-1177854140) + project.Alias;
                    }
                    List<string> list = (project != null) ? project.Tags.Tags : job.Clock.Tags;
                    Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177846485), text, false);
                    Microsoft.Web.Administration.ConfigurationElementCollection collection = section.GetCollection(StringTable.Get(-1177846513));
                    foreach (string text2 in list) {
                        // Empty strings in the list are skipped before splitting.
                        if (!string.IsNullOrEmpty(text2)) {
                            string[] array = text2.Split(new char[] {
                                ':'
                            });
                            if (array.Length >= 2 && !this.ContainsAttributeValue(collection, StringTable.Get(-1177848812), array[0])) {
                                Microsoft.Web.Administration.ConfigurationElement configurationElement = collection.CreateElement(StringTable.Get(-1177861652));
                                configurationElement[StringTable.Get(-1177848812)] = array[0].Trim();
                                configurationElement[StringTable.Get(-1177848036)] = array[1].Trim();
                                collection.AddAt(0, configurationElement);
                                num++;
                                this.WriteLog(string.Format(StringTable.Get(-1177846541), job.Description, array[0].Trim(), array[1].Trim()));
                            }
                        }
                    }
                    serverManager.CommitChanges();
                    if (num > 0) {
                        result.Kind = ResultStatus.OK_CMD_EXECUTED;
                        result.Key = StringTable.Get(-1177846580) + num.ToString();
                    }
                }
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.ToString();
            result.Value = ex;
            this.WriteLog(StringTable.Get(-1177846624) + text + StringTable.Get(-1177846301) + ex.ToString());
        }
        return result;
    }

    /// <summary>
    /// Uses the same rule-building as ApplyFtpIpSecurity, but against a different section at the
    /// site path or at site plus alias, and with FilterOptions from project.Filters or job.Options.
    /// Each added rule's message is logged and appended to text2 with a separator entry after it,
    /// and text2 becomes Key after its last two characters are dropped; when nothing was added the
    /// default entry is used instead.
    /// </summary>
    public Setting ApplyAccessRuleList(JobConfig job, ProjectConfig project) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177846656);
        result.Key = StringTable.Get(-1177846670);
        string text = string.Empty;
        string text2 = string.Empty;
        string text3 = string.Empty;
        try {
            FilterOptions hsts = (project == null) ? job.Options : project.Filters;
            bool flag = hsts.AllowedNames.Count > 0 || hsts.BlockedNames.Count > 0 || hsts.IncludePatterns.Count > 0 || hsts.ExcludePatterns.Count > 0;
            if (flag) {
                text3 = job.Description;
                if (project != null) {
                    text3 = text3 + StringTable.Get(-1177854140) + project.Alias;
                }
                using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                    Microsoft.Web.Administration.ConfigurationElement configurationElement = null;
                    Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177846718), text3, false);
                    Microsoft.Web.Administration.ConfigurationElementCollection collection = section.GetCollection();
                    // The section attribute is copied from IsEnabled before any rule is checked.
                    section[StringTable.Get(-1177861911)] = hsts.IsEnabled;
                    Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration = collection;
                    string text4 = StringTable.Get(-1177861652);
                    string text5 = StringTable.Get(-1177861923);
                    string text6 = StringTable.Get(-1177861939);
                    // The baseline element is inserted first, so every rule added below ends up in
                    // front of it.
                    if (this.FindElement(collectionConfiguration, text4, new string[] {
                        text5,
                        text6
                    }) == null) {
                        configurationElement = collection.CreateElement(StringTable.Get(-1177861652));
                        configurationElement[StringTable.Get(-1177861923)] = StringTable.Get(-1177861939);
                        configurationElement[StringTable.Get(-1177861955)] = true;
                        collection.AddAt(0, configurationElement);
                    }
                    if (hsts.AllowedNames.Count > 0) {
                        foreach (string text7 in hsts.AllowedNames) {
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration2 = collection;
                            string text8 = StringTable.Get(-1177861652);
                            string text9 = StringTable.Get(-1177861973);
                            string value = text7;
                            if (this.FindElement(collectionConfiguration2, text8, new string[] {
                                text9,
                                value
                            }) == null) {
                                configurationElement = collection.CreateElement(StringTable.Get(-1177861652));
                                configurationElement[StringTable.Get(-1177861973)] = text7;
                                configurationElement[StringTable.Get(-1177861955)] = false;
                                collection.AddAt(0, configurationElement);
                                text = string.Format(StringTable.Get(-1177846755), job.Description, text7);
                                text2 = text2 + text + StringTable.Get(-1177856521);
                                this.WriteLog(text);
                            }
                        }
                    }
                    if (hsts.IncludePatterns.Count > 0) {
                        foreach (string value2 in hsts.IncludePatterns) {
                            // An include pattern without a comma fails at array[1] and the outer
                            // catch returns EXCEPTION with nothing committed.
                            string[] array = value2.Split(new char[] {
                                ','
                            });
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration3 = collection;
                            string text10 = StringTable.Get(-1177861652);
                            string text11 = StringTable.Get(-1177861923);
                            string value = array[0].Trim();
                            if (this.FindElement(collectionConfiguration3, text10, new string[] {
                                text11,
                                value
                            }) == null) {
                                configurationElement = collection.CreateElement(StringTable.Get(-1177861652));
                                configurationElement[StringTable.Get(-1177861923)] = array[0].Trim();
                                configurationElement[StringTable.Get(-1177862028)] = array[1].Trim();
                                configurationElement[StringTable.Get(-1177861955)] = false;
                                collection.AddAt(0, configurationElement);
                                text = string.Format(StringTable.Get(-1177846794), job.Description, array[0], array[1]);
                                text2 = text2 + text + StringTable.Get(-1177856521);
                                this.WriteLog(text);
                            }
                        }
                    }
                    if (hsts.BlockedNames.Count > 0) {
                        foreach (string text12 in hsts.BlockedNames) {
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration4 = collection;
                            string text13 = StringTable.Get(-1177861652);
                            string text14 = StringTable.Get(-1177861973);
                            string value = text12;
                            if (this.FindElement(collectionConfiguration4, text13, new string[] {
                                text14,
                                value
                            }) == null) {
                                configurationElement = collection.CreateElement(StringTable.Get(-1177861652));
                                configurationElement[StringTable.Get(-1177861973)] = text12;
                                configurationElement[StringTable.Get(-1177861955)] = true;
                                collection.AddAt(0, configurationElement);
                                text = string.Format(StringTable.Get(-1177846847), job.Description, text12);
                                text2 = text2 + text + StringTable.Get(-1177856521);
                                this.WriteLog(text);
                            }
                        }
                    }
                    if (hsts.ExcludePatterns.Count > 0) {
                        foreach (string value3 in hsts.ExcludePatterns) {
                            string[] array2 = value3.Split(new char[] {
                                ','
                            });
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration5 = collection;
                            string text15 = StringTable.Get(-1177861652);
                            string text16 = StringTable.Get(-1177861923);
                            string value = array2[0].Trim();
                            if (this.FindElement(collectionConfiguration5, text15, new string[] {
                                text16,
                                value
                            }) == null) {
                                configurationElement = collection.CreateElement(StringTable.Get(-1177861652));
                                configurationElement[StringTable.Get(-1177861923)] = array2[0].Trim();
                                configurationElement[StringTable.Get(-1177862028)] = array2[1].Trim();
                                configurationElement[StringTable.Get(-1177861955)] = true;
                                collection.AddAt(0, configurationElement);
                                text = string.Format(StringTable.Get(-1177846886), job.Description, array2[0], array2[1]);
                                text2 = text2 + text + StringTable.Get(-1177856521);
                                this.WriteLog(text);
                            }
                        }
                    }
                    serverManager.CommitChanges();
                    result.Kind = ResultStatus.OK_CMD_EXECUTED;
                    // A length above 3 is the test for at least one message; the last two
                    // characters are then dropped and the rest trimmed.
                    if (text2.Length > 3) {
                        text2 = text2.Substring(0, text2.Length - 2).Trim();
                    } else {
                        text2 = StringTable.Get(-1177846924);
                    }
                    result.Key = text2;
                }
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.ToString();
            result.Value = ex;
            this.WriteLog(StringTable.Get(-1177846929) + text3 + StringTable.Get(-1177846301) + ex.ToString());
        }
        return result;
    }

    /// <summary>
    /// Adds a pool element named pool.Name at the front of the pool collection, looks the pool up
    /// through the same ServerManager, and fills in its settings before one commit. If the lookup
    /// returns null, NOT_FOUND is returned and the added element is discarded, because nothing is
    /// committed. Success is reported as NEW_SITE_CREATED with the ApplicationPool in Value.
    /// </summary>
    public Setting CreateAppPool(Timeline pool, bool flag, string runtimeVersion) {
        Setting result = new Setting(ResultStatus.PENDING, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177846964);
        result.Key = StringTable.Get(-1177856458);
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Configuration applicationHostConfiguration = serverManager.GetApplicationHostConfiguration();
                Microsoft.Web.Administration.ConfigurationSection section = applicationHostConfiguration.GetSection(StringTable.Get(-1177846969));
                Microsoft.Web.Administration.ConfigurationElementCollection collection = section.GetCollection();
                Microsoft.Web.Administration.ConfigurationElement item = collection.CreateElement(StringTable.Get(-1177861652));
                item[StringTable.Get(-1177848812)] = pool.Name;
                collection.AddAt(0, item);
                Microsoft.Web.Administration.ApplicationPool applicationPool = serverManager.ApplicationPools[pool.Name];
                if (applicationPool == null) {
                    result.Kind = ResultStatus.NOT_FOUND;
                    result.Key = StringTable.Get(-1177847019) + pool.Name + StringTable.Get(-1177847041);
                    return result;
                }
                // IsVisible selects the Classic pipeline mode; false selects Integrated.
                applicationPool.ManagedPipelineMode = (pool.IsVisible ? Microsoft.Web.Administration.ManagedPipelineMode.Classic : Microsoft.Web.Administration.ManagedPipelineMode.Integrated);
                applicationPool.Enable32BitAppOnWin64 = flag;
                applicationPool.ManagedRuntimeVersion = runtimeVersion;
                // A Scale at or below zero is stored as one process.
                applicationPool.ProcessModel.MaxProcesses = (long)((pool.Scale <= 0) ? 1 : pool.Scale);
                // Each optional value is written only when above zero, so 0 keeps the pool
                // default; Level and Limit are minutes, e.g. Limit 1440 sets the periodic restart
                // time to one day.
                if (pool.Level > 0) {
                    applicationPool.ProcessModel.IdleTimeout = TimeSpan.FromMinutes(pool.Level);
                }
                if (pool.Priority > 0) {
                    applicationPool.QueueLength = (long)pool.Priority;
                }
                if (pool.Offset > 0) {
                    applicationPool.Recycling.PeriodicRestart.Requests = (long)pool.Offset;
                }
                if (pool.Limit > 0) {
                    applicationPool.Recycling.PeriodicRestart.Time = TimeSpan.FromMinutes(pool.Limit);
                }
                if (pool.EndOffset > 0) {
                    applicationPool.Recycling.PeriodicRestart.Memory = (long)pool.EndOffset;
                }
                if (pool.StartOffset > 0) {
                    applicationPool.Recycling.PeriodicRestart.PrivateMemory = (long)pool.StartOffset;
                }
                if (pool.Durations.Count > 0) {
                    // Schedule entries are appended in the order of Durations.
                    foreach (TimeSpan timeSpan in pool.Durations) {
                        applicationPool.Recycling.PeriodicRestart.Schedule.Add(timeSpan);
                    }
                }
                if (pool.CurrentIndex >= 0) {
                    // CurrentIndex is cast to ProcessModelIdentityType, whose value 3 is
                    // SpecificUser; that is why only 3 also writes Notes and Caption as user name
                    // and password. A negative index selects NetworkService.
                    applicationPool.ProcessModel.IdentityType = (Microsoft.Web.Administration.ProcessModelIdentityType)pool.CurrentIndex;
                } else {
                    applicationPool.ProcessModel.IdentityType = Microsoft.Web.Administration.ProcessModelIdentityType.NetworkService;
                }
                if (pool.CurrentIndex == 3) {
                    applicationPool.ProcessModel.UserName = pool.Notes;
                    applicationPool.ProcessModel.Password = pool.Caption;
                }
                serverManager.CommitChanges();
                result.Kind = ResultStatus.NEW_SITE_CREATED;
                result.Key = StringTable.Get(-1177847049) + pool.Name;
                result.Value = applicationPool;
            }
            this.WriteLog(StringTable.Get(-1177847083) + pool.Name);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.ToString();
            result.Value = ex;
            this.WriteLog(string.Format(StringTable.Get(-1177847110), pool.Name, ex.ToString()));
        }
        return result;
    }

    /// <summary>
    /// Only iIdentity 0 does anything. Then, when pool.CurrentIndex is 3, the pool's process user
    /// name and password are rewritten from Notes and Caption and committed; any other index
    /// returns NOT_FOUND with a message. Any other iIdentity returns NOT_FOUND with an empty Key.
    /// </summary>
    public Setting ApplyAppPoolIdentity(Timeline pool, int iIdentity) {
        Setting result = new Setting(ResultStatus.NOT_FOUND, string.Empty, null, string.Empty);
        try {
            if (iIdentity == 0) {
                if (pool.CurrentIndex == 3) {
                    using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                        Microsoft.Web.Administration.ApplicationPool applicationPool = serverManager.ApplicationPools[pool.Name];
                        applicationPool.ProcessModel.UserName = pool.Notes;
                        applicationPool.ProcessModel.Password = pool.Caption;
                        serverManager.CommitChanges();
                        result.Kind = ResultStatus.OK_CMD_EXECUTED;
                        result.Key = StringTable.Get(-1177847152) + pool.Name;
                        result.Value = applicationPool;
                    }
                } else {
                    result.Key = StringTable.Get(-1177847180) + pool.Name;
                }
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
            this.WriteLog(string.Format(StringTable.Get(-1177847213), pool.Name, ex.ToString()));
        }
        return result;
    }

    /// <summary>
    /// Scans every pool and compares names ignoring case, stopping at the first match, which is
    /// returned in Value with ALREADY_EXISTS and logged. CreateOrUpdateSite and
    /// ApplySiteConfiguration act on Kind alone, and each of their calls opens another
    /// ServerManager.
    /// </summary>
    public Setting FindAppPool(string poolName) {
        Setting result = new Setting(ResultStatus.NOT_FOUND, string.Empty, null, string.Empty);
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                foreach (Microsoft.Web.Administration.ApplicationPool applicationPool in serverManager.ApplicationPools) {
                    if (applicationPool.Name.Equals(poolName, StringComparison.OrdinalIgnoreCase)) {
                        result.Kind = ResultStatus.ALREADY_EXISTS;
                        result.Value = applicationPool;
                        this.WriteLog(StringTable.Get(-1177847255) + poolName);
                        break;
                    }
                }
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
            this.WriteLog(string.Format(StringTable.Get(-1177847268), poolName, ex.ToString()));
        }
        return result;
    }

    /// <summary>
    /// Returns whatever AccessHelper.RunCommand returns; only when that call throws is the local
    /// PENDING result turned into EXCEPTION and logged.
    /// </summary>
    public Setting RunCommand(string name, string arguments, string extra) {
        Setting result = new Setting(ResultStatus.PENDING, string.Empty, null, string.Empty);
        try {
            result = AccessHelper.RunCommand(name, arguments, extra);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
            this.WriteLog(string.Format(StringTable.Get(-1177847312), name, ex.ToString()));
        }
        return result;
    }

    /// <summary>
    /// Looks the name up among this machine's accounts; a found user is returned in Value with
    /// ALREADY_EXISTS, and no match leaves NOT_FOUND.
    /// </summary>
    public Setting FindUser(string userName) {
        Setting result = new Setting(ResultStatus.NOT_FOUND, string.Empty, null, string.Empty);
        try {
            UserPrincipal user = UserPrincipal.FindByIdentity(this.principalContext, userName);
            if (user != null) {
                result.Kind = ResultStatus.ALREADY_EXISTS;
                result.Value = user;
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
            this.WriteLog(string.Format(StringTable.Get(-1177847346), userName, ex.ToString()));
        }
        return result;
    }

    /// <summary>
    /// Saves a new local group under the machine context; NEW_SITE_CREATED is reused as the success
    /// status.
    /// </summary>
    public Setting CreateGroup(string groupName) {
        Setting result = new Setting(ResultStatus.PENDING, string.Empty, null, string.Empty);
        try {
            GroupPrincipal groupPrincipal = new GroupPrincipal(this.principalContext, groupName);
            groupPrincipal.Save();
            result.Kind = ResultStatus.NEW_SITE_CREATED;
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
            this.WriteLog(string.Format(StringTable.Get(-1177847398), groupName, ex.ToString()));
        }
        return result;
    }

    /// <summary>
    /// Returns the helper's result as is; only a thrown exception is turned into EXCEPTION here and
    /// logged.
    /// </summary>
    public Setting LookupAccount(string accountName) {
        Setting result = new Setting(ResultStatus.NOT_FOUND, string.Empty, null, string.Empty);
        try {
            result = AccessHelper.LookupAccount(accountName);
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
            this.WriteLog(string.Format(StringTable.Get(-1177847447), accountName, ex.ToString()));
        }
        return result;
    }

    /// <summary>
    /// Calls the two-argument AccessHelper.RunCommand and logs two of its outcomes: EXCEPTION with
    /// its Key, and ERROR_DUPLICATED_SITE with the arguments; other kinds pass back unlogged.
    /// </summary>
    public Setting RunSiteCommand(string name, string arguments) {
        Setting result = new Setting(ResultStatus.NOT_AVAILABLE, string.Empty, null, string.Empty);
        try {
            result = AccessHelper.RunCommand(name, arguments);
            if (result.Kind == ResultStatus.EXCEPTION) {
                this.WriteLog(string.Format(StringTable.Get(-1177847482), name, result.Key));
            } else if (result.Kind == ResultStatus.ERROR_DUPLICATED_SITE) {
                this.WriteLog(string.Format(StringTable.Get(-1177847542), arguments, name));
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
            this.WriteLog(string.Format(StringTable.Get(-1177847482), name, ex.ToString()));
        }
        return result;
    }

    /// <summary>
    /// Applies the rule lists from careAgVir.Metadata to the IP security section at site, separator
    /// and GetKey(), using the same baseline-and-prepend scheme as ApplyAccessRuleList. It creates
    /// no directory itself: CreateVirtualDirectoryWithConfig calls it after adding one. Nothing is
    /// opened when all four lists are empty.
    /// </summary>
    public Setting CreateVirtualDirectory(string siteName, Document careAgVir) {
        Setting result = new Setting(ResultStatus.UNEXPECTED_CATCH, string.Empty, null, string.Empty);
        result.Note = StringTable.Get(-1177847571);
        result.Key = StringTable.Get(-1177847597);
        string text = string.Empty;
        string text2 = string.Empty;
        string text3 = siteName + StringTable.Get(-1177854140) + careAgVir.GetKey();
        try {
            FilterOptions hsts = careAgVir.Metadata;
            bool flag = hsts.AllowedNames.Count > 0 || hsts.BlockedNames.Count > 0 || hsts.IncludePatterns.Count > 0 || hsts.ExcludePatterns.Count > 0;
            if (flag) {
                using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                    Microsoft.Web.Administration.ConfigurationElement configurationElement = null;
                    Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177861858), text3, false);
                    Microsoft.Web.Administration.ConfigurationElementCollection collection = section.GetCollection();
                    // The section attribute is copied from the document's IsEnabled on each run
                    // that reaches this line.
                    section[StringTable.Get(-1177861911)] = hsts.IsEnabled;
                    Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration = collection;
                    string text4 = StringTable.Get(-1177861652);
                    string text5 = StringTable.Get(-1177861923);
                    string text6 = StringTable.Get(-1177861939);
                    if (this.FindElement(collectionConfiguration, text4, new string[] {
                        text5,
                        text6
                    }) == null) {
                        configurationElement = collection.CreateElement(StringTable.Get(-1177861652));
                        configurationElement[StringTable.Get(-1177861923)] = StringTable.Get(-1177861939);
                        configurationElement[StringTable.Get(-1177861955)] = true;
                        collection.AddAt(0, configurationElement);
                    }
                    if (hsts.AllowedNames.Count > 0) {
                        foreach (string text7 in hsts.AllowedNames) {
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration2 = collection;
                            string text8 = StringTable.Get(-1177861652);
                            string text9 = StringTable.Get(-1177861973);
                            string value = text7;
                            if (this.FindElement(collectionConfiguration2, text8, new string[] {
                                text9,
                                value
                            }) == null) {
                                configurationElement = collection.CreateElement(StringTable.Get(-1177861652));
                                configurationElement[StringTable.Get(-1177861973)] = text7;
                                configurationElement[StringTable.Get(-1177861955)] = false;
                                collection.AddAt(0, configurationElement);
                                // Messages here name the document key instead of the site, unlike
                                // ApplyAccessRuleList.
                                text = string.Format(StringTable.Get(-1177861988), careAgVir.GetKey(), text7);
                                text2 = text2 + text + StringTable.Get(-1177856521);
                                this.WriteLog(text);
                            }
                        }
                    }
                    if (hsts.IncludePatterns.Count > 0) {
                        foreach (string value2 in hsts.IncludePatterns) {
                            string[] array = value2.Split(new char[] {
                                ','
                            });
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration3 = collection;
                            string text10 = StringTable.Get(-1177861652);
                            string text11 = StringTable.Get(-1177861923);
                            string value = array[0].Trim();
                            if (this.FindElement(collectionConfiguration3, text10, new string[] {
                                text11,
                                value
                            }) == null) {
                                configurationElement = collection.CreateElement(StringTable.Get(-1177861652));
                                configurationElement[StringTable.Get(-1177861923)] = array[0].Trim();
                                configurationElement[StringTable.Get(-1177862028)] = array[1].Trim();
                                configurationElement[StringTable.Get(-1177861955)] = false;
                                collection.AddAt(0, configurationElement);
                                text = string.Format(StringTable.Get(-1177862043), careAgVir.GetKey(), array[0], array[1]);
                                text2 = text2 + text + StringTable.Get(-1177856521);
                                this.WriteLog(text);
                            }
                        }
                    }
                    if (hsts.BlockedNames.Count > 0) {
                        foreach (string text12 in hsts.BlockedNames) {
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration4 = collection;
                            string text13 = StringTable.Get(-1177861652);
                            string text14 = StringTable.Get(-1177861973);
                            string value = text12;
                            if (this.FindElement(collectionConfiguration4, text13, new string[] {
                                text14,
                                value
                            }) == null) {
                                configurationElement = collection.CreateElement(StringTable.Get(-1177861652));
                                configurationElement[StringTable.Get(-1177861973)] = text12;
                                configurationElement[StringTable.Get(-1177861955)] = true;
                                collection.AddAt(0, configurationElement);
                                text = string.Format(StringTable.Get(-1177862081), careAgVir.GetKey(), text12);
                                text2 = text2 + text + StringTable.Get(-1177856521);
                                this.WriteLog(text);
                            }
                        }
                    }
                    if (hsts.ExcludePatterns.Count > 0) {
                        foreach (string value3 in hsts.ExcludePatterns) {
                            string[] array2 = value3.Split(new char[] {
                                ','
                            });
                            Microsoft.Web.Administration.ConfigurationElementCollection collectionConfiguration5 = collection;
                            string text15 = StringTable.Get(-1177861652);
                            string text16 = StringTable.Get(-1177861923);
                            string value = array2[0].Trim();
                            if (this.FindElement(collectionConfiguration5, text15, new string[] {
                                text16,
                                value
                            }) == null) {
                                configurationElement = collection.CreateElement(StringTable.Get(-1177861652));
                                configurationElement[StringTable.Get(-1177861923)] = array2[0].Trim();
                                configurationElement[StringTable.Get(-1177862028)] = array2[1].Trim();
                                configurationElement[StringTable.Get(-1177861955)] = true;
                                collection.AddAt(0, configurationElement);
                                text = string.Format(StringTable.Get(-1177862121), careAgVir.GetKey(), array2[0], array2[1]);
                                text2 += text;
                                this.WriteLog(text);
                            }
                        }
                    }
                    serverManager.CommitChanges();
                    result.Kind = ResultStatus.OK_CMD_EXECUTED;
                    // Same ending as ApplyAccessRuleList: with at least one message the last two
                    // characters are dropped, otherwise the default entry is used.
                    if (text2.Length > 3) {
                        text2 = text2.Substring(0, text2.Length - 2).Trim();
                    } else {
                        text2 = StringTable.Get(-1177846924);
                    }
                    result.Key = text2;
                }
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.ToString();
            result.Value = ex;
            this.WriteLog(StringTable.Get(-1177847653) + text3 + StringTable.Get(-1177846301) + ex.ToString());
        }
        return result;
    }

    /// <summary>
    /// Adds a virtual directory to the first application of siteName, then an authorization rule at
    /// its path, then IP rules through CreateVirtualDirectory. The directory path is the separator
    /// plus the trimmed GetKey(), or careAgVir.Title when Order is above zero, and the physical
    /// path is Author. event_description is updated before each risky step, so the log line written
    /// by the catch says how far the call got.
    /// </summary>
    public Setting CreateVirtualDirectoryWithConfig(string siteName, Document careAgVir, bool flag) {
        Setting result = new Setting(ResultStatus.PENDING, string.Empty, null, string.Empty);
        Microsoft.Web.Administration.VirtualDirectory virtualDirectory = null;
        string event_description = StringTable.Get(-1177847684) + siteName;
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Site site = serverManager.Sites[siteName];
                event_description = StringTable.Get(-1177847710) + ((site == null) ? (StringTable.Get(-1177847737) + siteName + StringTable.Get(-1177847766)) : (StringTable.Get(-1177847725) + siteName));
                // Index 0 is the first application in the collection; when the site is null this
                // line throws and the catch logs the step text set just above.
                Microsoft.Web.Administration.Application application = site.Applications[0];
                event_description = StringTable.Get(-1177847774) + careAgVir.Author;
                virtualDirectory = application.VirtualDirectories.CreateElement(StringTable.Get(-1177847807));
                string value = StringTable.Get(-1177854140) + careAgVir.GetKey().Trim();
                if (careAgVir.Order > 0) {
                    value = careAgVir.Title;
                }
                virtualDirectory.Path = value;
                virtualDirectory.PhysicalPath = careAgVir.Author;
                if (careAgVir.IsHidden) {
                    // A user name is set only for hidden documents; otherwise the directory keeps
                    // none.
                    virtualDirectory.UserName = careAgVir.Label;
                }
                Microsoft.Web.Administration.VirtualDirectory virtualDirectory2 = null;
                // The duplicate check compares paths ignoring case; an existing directory is not
                // replaced, and the result becomes UNEXPECTED_CATCH with a message.
                foreach (Microsoft.Web.Administration.VirtualDirectory virtualDirectory3 in application.VirtualDirectories) {
                    if (virtualDirectory3.Path.Equals(value, StringComparison.OrdinalIgnoreCase)) {
                        virtualDirectory2 = virtualDirectory3;
                        break;
                    }
                }
                if (virtualDirectory2 == null) {
                    application.VirtualDirectories.AddAt(0, virtualDirectory);
                } else {
                    string text = StringTable.Get(-1177851928) + value;
                    result.Kind = ResultStatus.UNEXPECTED_CATCH;
                    result.Key = text;
                    result.Value = null;
                    this.WriteLog(text);
                }
                event_description = StringTable.Get(-1177852004) + careAgVir.Author;
                // This commit runs even when a duplicate was found, saving nothing new in that
                // case.
                serverManager.CommitChanges();
                event_description = StringTable.Get(-1177852039) + careAgVir.Author;
                if (virtualDirectory != null && virtualDirectory2 == null) {
                    // Runs only for a newly added directory; the rule section sits at the location
                    // formed by siteName followed by the directory path.
                    Microsoft.Web.Administration.ConfigurationSection section = this.GetSection(serverManager, StringTable.Get(-1177861541), siteName + value, false);
                    Microsoft.Web.Administration.ConfigurationElementCollection collection = section.GetCollection();
                    Microsoft.Web.Administration.ConfigurationElement item = collection.CreateElement(StringTable.Get(-1177861652));
                    item[StringTable.Get(-1177861658)] = StringTable.Get(-1177861673);
                    item[StringTable.Get(-1177861693)] = careAgVir.GetKey();
                    // flag appends a second table entry to the permission text.
                    item[StringTable.Get(-1177861705)] = StringTable.Get(-1177852057) + (flag ? StringTable.Get(-1177852078) : string.Empty);
                    collection.AddAt(0, item);
                    // A second commit is needed because the rule was added after the first one.
                    serverManager.CommitChanges();
                    event_description = StringTable.Get(-1177852081) + careAgVir.Author;
                    result.Kind = ResultStatus.NEW_SITE_CREATED;
                    result.Value = virtualDirectory;
                    // The IP-rule step returns its own Setting, which is not checked here, so its
                    // outcome does not change this result.
                    this.CreateVirtualDirectory(siteName, careAgVir);
                }
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
            this.WriteLog(string.Format(StringTable.Get(-1177852121), careAgVir.GetKey(), ex.ToString() + StringTable.Get(-1177856521) + event_description));
        }
        return result;
    }

    /// <summary>
    /// Searches every application of the site for a directory at the separator plus virtualName and
    /// returns the first one found; a missing site gives NOT_FOUND.
    /// </summary>
    public Setting FindVirtualDirectory(string siteName, string virtualName) {
        Setting result = new Setting(ResultStatus.NOT_FOUND, string.Empty, null, string.Empty);
        try {
            using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager()) {
                Microsoft.Web.Administration.Site site = serverManager.Sites[siteName];
                if (site != null) {
                    foreach (Microsoft.Web.Administration.Application application in site.Applications) {
                        if (application != null) {
                            Microsoft.Web.Administration.VirtualDirectory virtualDirectory = application.VirtualDirectories[StringTable.Get(-1177854140) + virtualName];
                            if (virtualDirectory != null) {
                                result.Kind = ResultStatus.ALREADY_EXISTS;
                                result.Value = virtualDirectory;
                                break;
                            }
                        }
                    }
                }
            }
        } catch (Exception ex) {
            result.Kind = ResultStatus.EXCEPTION;
            result.Key = ex.Message;
            result.Value = ex;
            this.WriteLog(string.Format(StringTable.Get(-1177852174), virtualName, ex.ToString()));
        }
        return result;
    }

    /// <summary>
    /// Predicate for List.Find in ApplySiteConfiguration: compares Title with one table entry
    /// ignoring case.
    /// </summary>
    private static bool IsTargetComponent(ComponentInfo component) {
        return component.Title.Equals(StringTable.Get(-1177852213), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The four option predicates trim each part and ignore case; they serve Array.Exists and
    /// Array.Find in ApplyHttpRedirect.
    /// </summary>
    private static bool MatchesFirstOption(string name) {
        return name.Trim().Equals(StringTable.Get(-1177852231), StringComparison.OrdinalIgnoreCase);
    }

    private static bool MatchesSecondOption(string name) {
        return name.Trim().Equals(StringTable.Get(-1177852255), StringComparison.OrdinalIgnoreCase);
    }

    private static bool MatchesThirdOption(string name) {
        return name.Trim().Equals(StringTable.Get(-1177852270), StringComparison.OrdinalIgnoreCase);
    }

    private static bool MatchesFourthOption(string name) {
        return name.Trim().Equals(StringTable.Get(-1177852286), StringComparison.OrdinalIgnoreCase);
    }
}
