using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// 001_part's jobs through MainForm and IisPermissionRunner, on the IIS and account stand-ins.
    /// The licence check refuses here, so a run begins behind it: the test does what startButton
    /// does once licensed.
    /// </summary>
    public class MigrationTests
    {
        // The binding protocol that IisDetector lists a site for, and the binding separator.
        static readonly string Listed = StringTable.Get(-1177854021);
        static readonly string Colon = StringTable.Get(-1177854027);

        static string AppHost()
        {
            // Only Uploads has the listed protocol. The http site Web must not appear in
            // groupCombo.
            return "<configuration><system.applicationHost><sites>" +
                "<site name=\"Uploads\" id=\"7\"><application path=\"/\"><virtualDirectory path=\"/\" physicalPath=\"/srv/uploads\" /></application>" +
                "<bindings><binding protocol=\"" + Listed + "\" bindingInformation=\"*:21:\" /></bindings></site>" +
                "<site name=\"Web\" id=\"8\"><bindings><binding protocol=\"http\" bindingInformation=\"*:80:\" /></bindings></site>" +
                "</sites></system.applicationHost></configuration>";
        }

        static string AdsiSites()
        {
            // Site 4 has no name property, so the window must fall back to a default label for it.
            return "<adsi><entry path=\"" + StringTable.Get(-1177854092) + Environment.MachineName + StringTable.Get(-1177854111) + "/3\" name=\"3\" class=\"" + StringTable.Get(-1177854127) + "\">" +
                "<property name=\"" + StringTable.Get(-1177854148) + "\"><value>Legacy</value></property></entry>" +
                "<entry path=\"" + StringTable.Get(-1177854092) + Environment.MachineName + StringTable.Get(-1177854111) + "/4\" name=\"4\" class=\"" + StringTable.Get(-1177854127) + "\" /></adsi>";
        }

        /// <summary>
        /// The example plan with its folders moved into the test's folder.
        /// </summary>
        static string Plan(string dir)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "001_part", "example", "plan.xml")))
            {
                // The trailing '/' is trimmed so GetDirectoryName moves up one level instead of
                // only dropping the separator.
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            }
            string file = Path.Combine(dir, "plan.xml");
            // The example's absolute folder is rewritten so that every path the run writes to lies
            // inside this test's folder.
            File.WriteAllText(file, File.ReadAllText(Path.Combine(folder, "001_part", "example", "plan.xml")).Replace("/tmp/iis-migration-example", dir));
            return file;
        }

        static MainForm Window(string dir)
        {
            MainForm form = new MainForm();
            form.Show();
            TestSupport.Call(form, "LoadPlan", Plan(dir));
            return form;
        }

        static IisPermissionRunner Start(MainForm form)
        {
            // Disabling startButton must come before runner.Start: WaitForEnd treats a re-enabled
            // startButton as the end of the run, and would return at once otherwise.
            form.outputGrid.Rows.Clear();
            form.startButton.Enabled = false;
            form.backButton.Enabled = false;
            IisPermissionRunner runner = new IisPermissionRunner(form);
            runner.Start();
            return runner;
        }

        /// <summary>
        /// Pumps the window's messages until the run ends, and returns the summary file's text
        /// (removed, as the runner writes it beside the program).
        /// </summary>
        static string Finish(MainForm form, IisPermissionRunner runner)
        {
            WaitForEnd(form);
            // Text is null when the runner wrote no summary. File.Delete does not throw for a
            // missing file.
            string file = TestSupport.Field<string>(runner, "cfg");
            string text = File.Exists(file) ? File.ReadAllText(file) : null;
            File.Delete(file);
            return text;
        }

        static void WaitForEnd(MainForm form)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // DoEvents lets the runner's updates to the window run on this thread. The 5 ms sleep
            // keeps the loop from spinning, and the run is given 60 seconds in all.
            while (!form.startButton.Enabled && watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.True(form.startButton.Enabled, "the run did not end");
        }

        static string[] Column(MainForm form, int column)
        {
            // Convert.ToString turns an empty cell (null) into "", so the rows and the index
            // positions stay aligned.
            return form.outputGrid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[column].Value)).ToArray();
        }

        static XmlDocument Xml(string dir, string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dir, name));
            return doc;
        }

        [Fact]
        public void TheWindowShowsTheIisVersionAndTheListedSites()
        {
            string dir = TestSupport.NewStandInDir(7, 5);
            TestSupport.WriteFile(dir, "applicationHost.config", AppHost());
            using (MainForm form = new MainForm())
            {
                Assert.Equal(7, form.options.MajorVersion);
                Assert.Contains("7.5", TestSupport.Field<Label>(form, "versionLabel").Text);
                // Each entry is the name, a separator and the site id, here 7.
                Assert.Equal(new[] { "Uploads " + StringTable.Get(-1177862876) + " 7" }, form.groupCombo.Items.Cast<object>().Select(o => o.ToString()));
            }
        }

        [Fact]
        public void ThePlanLoadsAndABrokenFileChangesNothing()
        {
            string dir = TestSupport.NewStandInDir(7, 5);
            using (MainForm form = Window(dir))
            {
                Assert.Equal(new[] { "Shop", "Blog" }, form.albums.Select(j => j.Description));
                Assert.Equal("shop_web", form.albums[0].GetName());
                Assert.Equal("Shop2pass", form.albums[0].GetLabel());
                Assert.Equal("Edit0rpass", form.files[0].Token);
                Assert.Equal(new[] { "ShopPool", "BlogPool" }, form.folders.Select(t => t.Name));
                Assert.Equal("ftp_editor", form.files[0].GetKey());
                Assert.Equal("Ann4pass", form.tracks[0].Sessions[0].Token);
                Assert.Equal("Shop2pass", form.pagesA[0].Address);
                Assert.Equal(new[] { StringTable.Get(-1177851891), "WebEditors" }, form.formatCombo.Items.Cast<object>().Select(o => o.ToString()));

                File.WriteAllText(Path.Combine(dir, "broken.xml"), "<SiteSnapshot><WebApps>");
                // Invoke wraps the parser's exception in TargetInvocationException, hence
                // ThrowsAny.
                Assert.ThrowsAny<Exception>(() => TestSupport.Call(form, "LoadPlan", Path.Combine(dir, "broken.xml")));
                // The counts from the first plan remain, so a failed load replaces nothing.
                Assert.Equal(2, form.albums.Count);
                Assert.Equal(2, form.formatCombo.Items.Count);
            }
        }

        [Fact]
        public void TheLicenceCheckRefuses()
        {
            TestSupport.NewStandInDir(7, 5);
            using (MainForm form = new MainForm())
            {
                // Invoke returns the result boxed.
                Assert.False((bool)TestSupport.Call(form, "IsLicensed"));
            }
        }

        [Fact]
        public void ARunOnIis7RecreatesThePlan()
        {
            string dir = TestSupport.NewStandInDir(7, 5);
            TestSupport.WriteFile(dir, "applicationHost.config", AppHost());
            using (MainForm form = Window(dir))
            {
                // Set before the run, so the run has a default document and a child request limit
                // to write.
                form.albums[0].Reference = "index.html";
                form.albums[0].Attachments[0].Tags.Tags.Add("maxUrl:4096");
                string summary = Finish(form, Start(form));

                XmlDocument config = Xml(dir, "applicationHost.config");
                XmlElement shop = (XmlElement)config.SelectSingleNode("//sites/site[@name='Shop']");
                Assert.Equal("*" + Colon + "80" + Colon + "shop.example.test", shop.SelectSingleNode("bindings/binding/@bindingInformation").Value);
                Assert.Equal(dir + "/www/shop", shop.SelectSingleNode("application[@path='/']/virtualDirectory/@physicalPath").Value);
                Assert.NotNull(shop.SelectSingleNode("application/virtualDirectory[@physicalPath='" + dir + "/www/shop-api']"));
                Assert.NotNull(config.SelectSingleNode("//sites/site[@name='Blog']/bindings/binding[@bindingInformation='*" + Colon + "8080" + Colon + "blog.example.test']"));
                Assert.NotNull(config.SelectSingleNode("//sites/site[@name='Files']/bindings/binding[@protocol='" + Listed + "']"));
                Assert.NotNull(config.SelectSingleNode("//sites/site[@name='Uploads']/application/*[@path='" + StringTable.Get(-1177854140) + "ftp_editor' and @physicalPath='" + dir + "/ftp/editor']"));
                // The site's default documents are written once, and the child's request limits
                // are written although the site has none.
                Assert.Equal(1, config.SelectNodes("//location[@path='Shop']//*[@*='index.html']").Count);
                Assert.NotNull(config.SelectSingleNode("//location[@path='Shop" + StringTable.Get(-1177854140) + "api']//*[@*='maxUrl']"));

                XmlDocument accounts = Xml(dir, "adsi.xml");
                foreach (string user in new[] { "shop_web", "ftp_editor", "editor_anna" })
                {
                    Assert.NotNull(accounts.SelectSingleNode("/adsi/entry[@name='" + user + "' and @class='User']"));
                }
                Assert.Equal("editor_anna", accounts.SelectSingleNode("/adsi/entry[@name='WebEditors' and @class='Group']/property[@name='Member']/value").InnerText);

                Assert.Contains("Shop", Column(form, 2));
                // The pools go to a section whose path is a hidden string: the step reports them.
                Assert.Contains("ShopPool", Column(form, 2));
                // The permission step reaches the child's own folder (Mono has no ACLs: it reports).
                string[] groups = Column(form, 1), messages = Column(form, 4);
                // Some row must pair the permission group with a message naming the child folder;
                // the group and message columns are matched by index.
                Assert.Contains(Enumerable.Range(0, groups.Length), i => groups[i] == StringTable.Get(-1177870276) && messages[i].Contains(dir + "/www/shop-api"));
                Assert.Contains("shop_web" + StringTable.Get(-1177856513) + "Shop2pass", summary);
                Assert.Contains("editor_anna" + StringTable.Get(-1177856513) + "Ann4pass", summary);
            }
        }

        [Fact]
        public void ARunOnIis6CreatesPoolsAndAccountsAndReportsWhatStops()
        {
            string dir = TestSupport.NewStandInDir(6, 0);
            TestSupport.WriteFile(dir, "adsi.xml", AdsiSites());
            using (MainForm form = Window(dir))
            {
                // The ADSI entries appear by id, with the site's name property or, when missing,
                // the fallback text.
                Assert.Equal("3 " + StringTable.Get(-1177862876) + " Legacy", form.groupCombo.Items[0]);
                Assert.Equal("4 " + StringTable.Get(-1177862876) + " " + StringTable.Get(-1177856458), form.groupCombo.Items[1]);
                Finish(form, Start(form));

                XmlDocument store = Xml(dir, "adsi.xml");
                string pools = StringTable.Get(-1177854092) + Environment.MachineName + StringTable.Get(-1177850580);
                Assert.NotNull(store.SelectSingleNode("/adsi/entry[@path='" + pools + "/ShopPool']"));
                Assert.NotNull(store.SelectSingleNode("/adsi/entry[@path='" + pools + "/BlogPool']"));
                Assert.NotNull(store.SelectSingleNode("/adsi/entry[@name='shop_web' and @class='User']"));
                // Creating a site calls an ADSI method whose name is hidden: the step reports it.
                string[] groups = Column(form, 1), states = Column(form, 3);
                // If no row names Shop, IndexOf gives -1 and the lookups below throw, failing the
                // test.
                int shop = Array.IndexOf(Column(form, 2), "Shop");
                Assert.Equal(StringTable.Get(-1177858551), groups[shop]);
                Assert.Equal(StringTable.Get(-1177846050), states[shop]);
            }
        }

        [Fact]
        public void ThePrefixModeNamesTheNewPoolsAndShowsTheSummary()
        {
            string dir = TestSupport.NewStandInDir(7, 5);
            using (MainForm form = Window(dir))
            {
                // Prefix mode with "mig": the new pool names are built from this text.
                form.exportCheckThree.Checked = true;
                form.exportRadioOne.Checked = true;
                form.exportPathBox.Text = "mig";
                Finish(form, Start(form));

                // After the run, Location holds the old pool names and Token the new ones. The
                // pools and the first attachment's Author follow Token.
                Assert.Equal(new[] { "ShopPool", "BlogPool" }, form.albums.Select(j => j.Location));
                Assert.All(form.albums, j => Assert.StartsWith("mig" + StringTable.Get(-1177863277), j.Token));
                Assert.Equal(form.albums.Select(j => j.Token), form.folders.Select(t => t.Name));
                Assert.Equal(form.albums[0].Token, form.albums[0].Attachments[0].Author);
                Assert.EndsWith(StringTable.Get(-1177863202) + "mig", TestSupport.Field<TextBox>(form, "summaryBox").Text);
            }
        }

        [Fact]
        public void StopEndsARunBeforeItsNextStep()
        {
            string dir = TestSupport.NewStandInDir(7, 5);
            using (MainForm form = Window(dir))
            {
                // Cancelled right after starting, before any step writes.
                IisPermissionRunner runner = Start(form);
                runner.RequestCancel();
                WaitForEnd(form);
                Assert.Contains(StringTable.Get(-1177863459), Column(form, 3));
                // The folder is new, so a missing config file means no step ran.
                Assert.False(File.Exists(Path.Combine(dir, "applicationHost.config")));
            }
        }

        [Fact]
        public void TheLogMovesToANewFileOnEachNewDay()
        {
            string dir = TestSupport.NewStandInDir(7, 5);
            // The trailing "/" is kept because file paths are built by appending to this folder.
            DailyFileLogger logger = new DailyFileLogger("day", dir + "/");
            for (int day = 1; day <= 2; day++)
            {
                string folder = Path.Combine(dir, "day" + day) + "/";
                Directory.CreateDirectory(folder);
                TestSupport.SetField(logger, "DayLogPath", folder);
                // Yesterday's date makes each Log call see a new day and open a file in the folder
                // just set.
                TestSupport.SetField(logger, "dtLogDate", DateTime.Now.Date.AddDays(-1));
                logger.Log("line " + day, "HH");
                Assert.StartsWith(folder, logger.GetFilePath());
                Assert.True(File.Exists(logger.GetFilePath()), "day " + day);
            }
        }

        [Fact]
        public void TheAboutDialogSavesAndShowsItsValues()
        {
            string dir = TestSupport.NewStandInDir(7, 5);
            string saved = Environment.CurrentDirectory;
            // AboutForm saves to and reads from the current directory. It is restored in finally
            // so later tests do not write here.
            Environment.CurrentDirectory = dir;
            try
            {
                using (AboutForm about = new AboutForm())
                {
                    about.Show();
                    TestSupport.Field<TextBox>(about, "textBox1").Text = " Jane Doe ";
                    TestSupport.Field<TextBox>(about, "textBox2").Text = "KEY-123";
                    TestSupport.Call(about, "button1_Click", about, EventArgs.Empty);
                }
                using (AboutForm about = new AboutForm())
                {
                    about.Show();
                    // The saved name comes back trimmed of its spaces.
                    Assert.Equal("Jane Doe", TestSupport.Field<TextBox>(about, "textBox1").Text);
                    Assert.Equal("KEY-123", TestSupport.Field<TextBox>(about, "textBox2").Text);
                }
            }
            finally
            {
                Environment.CurrentDirectory = saved;
            }
        }
    }
}
