using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using FixPwd;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// FixPwd's jobs through Form1 and ChangeInfo, on the IIS and account stand-ins.
    /// </summary>
    public class FixPwdTests
    {
        /// <summary>
        /// Each line is "[type]&lt;tab&gt;user&lt;tab&gt;password". Every test's expected user
        /// names and the new password "N3w-pass" come from these three lines.
        /// </summary>
        const string PasswordFile =
            "[Anonymouse user]\tweb_user\tN3w-pass\n" +
            "[FTP user]\tftp_bob\tftp-pass\n" +
            "[Windows user]\tlocal_ann\tann-pass\n";

        const string AnonymousPath = "system.webServer/security/authentication/anonymousAuthentication";

        static string Anonymous(string user)
        {
            // Every entry starts with password "old", so a later "old" means the run left that
            // entry alone.
            return "<system.webServer><security><authentication><anonymousAuthentication userName=\"" + user + "\" password=\"old\" /></authentication></security></system.webServer>";
        }

        // Three sites: Alpha and Beta use web_user (case differs), Gamma inherits IUSR from the
        // server level, Delta uses local_ann.
        static string AppHost()
        {
            // Beta's WEB_USER must still be updated, so user matching is case-insensitive. The
            // server-level IUSR entry and Gamma, which has no location element, show what must
            // stay untouched.
            return "<configuration><system.applicationHost><sites>" +
                "<site name=\"Alpha\" id=\"1\" /><site name=\"Beta\" id=\"2\" /><site name=\"Gamma\" id=\"3\" /><site name=\"Delta\" id=\"4\" />" +
                "</sites></system.applicationHost>" + Anonymous("IUSR") +
                "<location path=\"Alpha\">" + Anonymous("web_user") + "</location>" +
                "<location path=\"Beta\">" + Anonymous("WEB_USER") + "</location>" +
                "<location path=\"Delta\">" + Anonymous("local_ann") + "</location>" +
                "</configuration>";
        }

        /// <summary>
        /// The "more" lines are appended after the final "\n", so each must be a complete
        /// tab-separated line of its own.
        /// </summary>
        static Form1 Loaded(string dir, string more = "")
        {
            string file = Path.Combine(dir, "pwd.txt");
            File.WriteAllText(file, PasswordFile + more);
            Form1 form = new Form1();
            // Set before load_file, as the dialog would set it, so the form reads this file.
            TestSupport.Field<TextBox>(form, "txtPwdFile").Text = file;
            // What btnPwdFile_Click does once the dialog returns OK.
            TestSupport.Call(form, "load_file");
            // Called in this order: the combo of types is filled first, and the user list is then
            // filled under its selection ("[--- All users ---]").
            TestSupport.Call(form, "fill_list_select");
            TestSupport.Call(form, "fill_list_users");
            return form;
        }

        static CheckedListBox Users(Form1 form)
        {
            return TestSupport.Field<CheckedListBox>(form, "chkUsers");
        }

        static TreeView FixList(Form1 form)
        {
            return TestSupport.Field<TreeView>(form, "tvFixList");
        }

        /// <summary>
        /// Adds the named users to the fix list and runs, for each, what btnStart_Click runs (its
        /// closing "Done !" box is modal).
        /// </summary>
        static Dictionary<string, int> Start(Form1 form, params string[] users)
        {
            CheckedListBox list = Users(form);
            for (int i = 0; i < list.Items.Count; i++)
            {
                // This both checks the named users and unchecks every other one, so only the named
                // users reach the tree. Names match exactly, case included.
                list.SetItemChecked(i, users.Contains(list.Items[i].ToString()));
            }
            TestSupport.Call(form, "btnAddFixList_Click", form, EventArgs.Empty);
            List<PwdItemInfo> pwd = TestSupport.Field<List<PwdItemInfo>>(form, "pwd_list");
            Dictionary<string, int> status = new Dictionary<string, int>();
            foreach (TreeNode type in FixList(form).Nodes)
            {
                foreach (TreeNode item in type.Nodes)
                {
                    // One ChangeInfo per user leaf, found by exact user name. The AD checkbox is
                    // read here, so it must be set before Start is called.
                    ChangeInfo c = new ChangeInfo(pwd.Find(a => a.Username == item.Text), TestSupport.Field<Logger>(form, "log"), form.chkAdUsers.Checked);
                    c.Exec();
                    // Keyed by node text, so a user listed under two types keeps only the last
                    // status.
                    status[item.Text] = c.Status();
                }
            }
            return status;
        }

        static string Attribute(XmlDocument doc, string xpath, string name)
        {
            XmlElement element = (XmlElement)doc.SelectSingleNode(xpath);
            // GetAttribute gives "" for a missing attribute. Returning null only for a missing
            // element lets the asserts tell "no entry" apart from "no password".
            return element == null ? null : element.GetAttribute(name);
        }

        [Fact]
        public void LoadingAFileFillsTheTypesAndUsers()
        {
            using (Form1 form = Loaded(TestSupport.NewStandInDir(7, 5)))
            {
                ComboBox types = TestSupport.Field<ComboBox>(form, "cmbTypeUsers");
                // Sorted ordinally because the insertion order is not part of what is checked. 'W'
                // (0x57) sorts before '[' (0x5B), so "Windows user" comes first.
                Assert.Equal(new[] { "Windows user", "[--- All users ---]", "[--- Anonymouse user ---]", "[--- FTP user ---]" }, types.Items.Cast<object>().Select(o => o.ToString()).OrderBy(s => s, StringComparer.Ordinal));
                Assert.Equal("[--- All users ---]", types.SelectedItem);
                // After loading, all three users are checked, in file order.
                Assert.Equal(new[] { "web_user", "ftp_bob", "local_ann" }, Users(form).CheckedItems.Cast<object>().Select(o => o.ToString()));

                // Changing the selection alone refilters the list; no button is pressed.
                types.SelectedItem = "[--- FTP user ---]";
                Assert.Equal(new[] { "ftp_bob" }, Users(form).Items.Cast<object>().Select(o => o.ToString()));
            }
        }

        [Fact]
        public void TheFilterKeepsMatchingUsers()
        {
            using (Form1 form = Loaded(TestSupport.NewStandInDir(7, 5)))
            {
                // Substring match: "_b" is in ftp_bob only. web_user has "_u" and local_ann has
                // "_a".
                TestSupport.Field<TextBox>(form, "txtFilter").Text = "_b";
                TestSupport.Call(form, "btnFilter_Click", form, EventArgs.Empty);
                Assert.Equal(new[] { "ftp_bob" }, Users(form).Items.Cast<object>().Select(o => o.ToString()));
            }
        }

        [Fact]
        public void SelectAllAndDeselectAll()
        {
            using (Form1 form = Loaded(TestSupport.NewStandInDir(7, 5)))
            {
                TestSupport.Call(form, "btnDeselectAll_Click", TestSupport.Field<Button>(form, "btnDeselectAll"), EventArgs.Empty);
                Assert.Empty(Users(form).CheckedItems);
                TestSupport.Call(form, "btnSelectAll_Click", TestSupport.Field<Button>(form, "btnSelectAll"), EventArgs.Empty);
                Assert.Equal(3, Users(form).CheckedItems.Count);
            }
        }

        [Fact]
        public void TheFixListGroupsUsersByTypeAndClears()
        {
            using (Form1 form = Loaded(TestSupport.NewStandInDir(7, 5)))
            {
                // Added twice. The Single() below shows the second add creates no duplicate nodes.
                TestSupport.Call(form, "btnAddFixList_Click", form, EventArgs.Empty);
                TestSupport.Call(form, "btnAddFixList_Click", form, EventArgs.Empty);
                TreeView tree = FixList(form);
                Assert.Equal(new[] { "Anonymouse user", "FTP user", "Windows user" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "web_user", "ftp_bob", "local_ann" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Nodes.Cast<TreeNode>().Single().Text));

                TestSupport.Call(form, "btnClearFixList_Click", form, EventArgs.Empty);
                Assert.Empty(tree.Nodes);
            }
        }

        [Fact]
        public void StartOnIis7ChangesTheMatchingSitesOnly()
        {
            string dir = TestSupport.NewStandInDir(7, 5);
            TestSupport.WriteFile(dir, "applicationHost.config", AppHost());
            using (Form1 form = Loaded(dir))
            {
                Dictionary<string, int> status = Start(form, "web_user");
                // Only web_user is started, so this one status covers both Alpha and Beta.
                Assert.Equal(PwdConst.STATUS_OK, status["web_user"]);
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dir, "applicationHost.config"));
            string anon = "/" + AnonymousPath;
            Assert.Equal("N3w-pass", Attribute(doc, "/configuration/location[@path='Alpha']" + anon, "password"));
            Assert.Equal("N3w-pass", Attribute(doc, "/configuration/location[@path='Beta']" + anon, "password"));
            Assert.Equal("old", Attribute(doc, "/configuration/location[@path='Delta']" + anon, "password"));
            // Gamma inherits the server setting, and the run must not create a location for it.
            Assert.Null(doc.SelectSingleNode("/configuration/location[@path='Gamma']"));
            // The server-level IUSR entry keeps "old" although it sits on the same path.
            Assert.Equal("old", Attribute(doc, "/configuration" + anon, "password"));
        }

        [Fact]
        public void StartOnIis6WritesTheMatchingSitesRoot()
        {
            // Version 6.0 makes the run use the ADSI file instead of applicationHost.config.
            string dir = TestSupport.NewStandInDir(6, 0);
            TestSupport.WriteFile(dir, "adsi.xml", "<adsi>" +
                "<entry path=\"IIS://localhost/W3SVC/1\" name=\"1\" class=\"IIsWebServer\"><property name=\"ServerComment\"><value>Alpha</value></property><property name=\"AnonymousUserName\"><value>Web_User</value></property></entry>" +
                "<entry path=\"IIS://localhost/W3SVC/2\" name=\"2\" class=\"IIsWebServer\"><property name=\"ServerComment\"><value>Beta</value></property><property name=\"AnonymousUserName\"><value>IUSR</value></property></entry>" +
                "</adsi>");
            using (Form1 form = Loaded(dir))
            {
                // "Web_User" differs in case from "web_user" and still matches.
                Assert.Equal(PwdConst.STATUS_OK, Start(form, "web_user")["web_user"]);
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dir, "adsi.xml"));
            // The password is written to the site's "/ROOT" child entry, not to the server entry
            // that names the user.
            Assert.Equal("N3w-pass", doc.SelectSingleNode("/adsi/entry[@path='IIS://localhost/W3SVC/1/ROOT']/property[@name='AnonymousUserPass']/value").InnerText);
            Assert.Null(doc.SelectSingleNode("/adsi/entry[@path='IIS://localhost/W3SVC/2/ROOT']"));
        }

        [Fact]
        public void WithoutActiveDirectoryTheLocalPasswordChanges()
        {
            string dir = TestSupport.NewStandInDir(7, 5);
            // Alpha now uses ghost, so ghost is still a user in the tree, but no account for it
            // exists in the ADSI file.
            TestSupport.WriteFile(dir, "applicationHost.config", AppHost().Replace("\"Alpha\">" + Anonymous("web_user"), "\"Alpha\">" + Anonymous("ghost")));
            string machine = "WinNT://" + Environment.MachineName;
            // UserFlags starts at 513, so the added bit shows up as a sum: 513 + 65536 = 66049.
            TestSupport.WriteFile(dir, "adsi.xml", "<adsi><entry path=\"" + machine + "/local_ann\" name=\"local_ann\" class=\"User\"><property name=\"Password\"><value>was</value></property><property name=\"UserFlags\"><value type=\"System.Int32\">513</value></property></entry></adsi>");
            using (Form1 form = Loaded(dir, "[Windows user]\tghost\tboo\n"))
            {
                // Unchecked, so the local WinNT account is changed instead of a directory account.
                form.chkAdUsers.Checked = false;
                Dictionary<string, int> status = Start(form, "local_ann", "ghost");
                Assert.Equal(PwdConst.STATUS_OK, status["local_ann"]);
                // ghost has no account entry, so its change reports an error while local_ann's
                // still succeeds.
                Assert.Equal(PwdConst.STATUS_ERROR, status["ghost"]);
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dir, "adsi.xml"));
            Assert.Equal("ann-pass", doc.SelectSingleNode("/adsi/entry[@name='local_ann']/property[@name='Password']/value").InnerText);
            // The account keeps its flags (513: script, normal account) and gets DONT_EXPIRE_PASSWD.
            Assert.Equal("66049", doc.SelectSingleNode("/adsi/entry[@name='local_ann']/property[@name='UserFlags']/value").InnerText);
        }

        [Fact]
        public void LoadShowsTheIisVersion()
        {
            // Form1_Load reads version 8.5 from the registry values written here.
            TestSupport.NewStandInDir(8, 5);
            using (Form1 form = new Form1())
            {
                TestSupport.Call(form, "Form1_Load", form, EventArgs.Empty);
                Assert.StartsWith("8.5 ", TestSupport.Field<Label>(form, "lblIIS").Text);
            }
        }

        [Fact]
        public void ChangesAreLogged()
        {
            string dir = TestSupport.NewStandInDir(7, 5);
            TestSupport.WriteFile(dir, "applicationHost.config", AppHost());
            using (Form1 form = Loaded(dir))
            {
                Start(form, "web_user");
                Logger log = TestSupport.Field<Logger>(form, "log");
                string text;
                // FileShare.ReadWrite lets the read open the file while the form's logger may
                // still hold it open for writing.
                using (FileStream stream = new FileStream(log.FullFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }
                // Exact line format: a tab after INFO and a space before the comma.
                Assert.Contains("INFO\tUpdate password on site Alpha , username [web_user]", text);
            }
        }
    }
}
