using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

#region Main Window

/// <summary>
/// Loads a migration plan and, on Start, has IisPermissionRunner recreate it on this server. The
/// runner reads the plan lists and the option controls below.
/// </summary>
public sealed partial class MainForm : Form
{
    #region Variables

    public IisDetector options;
    public SiteSnapshot Records;
    /// <summary>
    /// SetPlan points these at the plan's own lists, so changes through them change Records too.
    /// </summary>
    public List<JobConfig> albums;
    public List<Document> files;
    public List<Timeline> folders;
    public List<SiteGroup> tracks;
    public List<AccountInfo> pagesA;
    public List<AccountInfo> pagesB;
    public List<AccountInfo> pagesC;
    public List<AccountInfo> pagesD;

    private DailyFileLogger logger;
    private IisPermissionRunner runner = null;

    private Label versionLabel;
    private Label siteLabel;
    private Label usersGroupLabel;
    private Label accountsGroupLabel;
    private Label planLabel;
    private GroupBox plainBox;
    private GroupBox advancedBox;
    private TextBox summaryBox;
    private Button stopButton;
    private Button aboutButton;
    private OpenFileDialog planDialog;

    public CheckBox keepTagsCheck;
    public CheckBox overwriteCheck;
    public CheckBox trimCheck;
    public CheckBox allowCloseCheck;
    public CheckBox allowRetryCheck;
    public CheckBox deleteSourceCheck;
    public CheckBox welcomeAgreeCheck;
    public CheckBox exportSkipCheck;
    public CheckBox statsShowCheck;
    public CheckBox treeShowCheck;
    public CheckBox exportCheckOne;
    public CheckBox exportCheckTwo;
    public CheckBox exportCheckThree;
    public RadioButton exportRadioOne;
    public RadioButton exportRadioTwo;
    public TextBox exportPathBox;
    public CheckBox advancedModeCheck;
    public CheckBox advancedOptionCheck;
    public CheckBox advancedCheckOne;
    public CheckBox advancedCheckTwo;
    public RadioButton exportRadioThree;
    public RadioButton exportRadioFour;
    public TextBox exportNameBox;
    public CheckBox exportIncludeCheck;
    public ComboBox exportFormatCombo;
    public CheckBox credentialsCheck;
    public TextBox credentialsBox;
    public ComboBox groupCombo;
    public ComboBox encodingCombo;
    public ComboBox formatCombo;
    public Button startButton;
    public Button backButton;
    public Label elapsedLabel;
    public ProgressBar progressBar;
    public ProgressBar secondProgressBar;
    public DataGridView outputGrid;

    #endregion

    #region Constructor

    public MainForm()
    {
        InitializeComponent();

        logger = new DailyFileLogger(string.Empty, string.Empty);
        options = new IisDetector(logger);
        // MajorVersion 0 means IIS was not detected; Start needs 6 or more.
        versionLabel.Text = options.MajorVersion > 0 ? "IIS " + options.MajorVersion + "." + options.MinorVersion : "IIS not found";
        foreach (SiteEntry site in options.Sites)
        {
            // The runner keeps the text before the first marker: the site name on IIS 7+, the
            // numeric site id on IIS 6.
            if (site.Version == IisVersion.v6)
            {
                groupCombo.Items.Add(site.SiteId + " " + StringTable.Get(-1177862876) + " " + site.SiteName);
            }
            else
            {
                groupCombo.Items.Add(site.SiteName + " " + StringTable.Get(-1177862876) + " " + site.SiteId);
            }
        }
        // With no sites the selection stays at -1.
        if (groupCombo.Items.Count > 0)
        {
            groupCombo.SelectedIndex = 0;
        }
        exportFormatCombo.Items.AddRange(new object[] { "v4.0", "v2.0" });
        exportFormatCombo.SelectedIndex = 0;

        // An empty plan first, so the lists and combo boxes are never null before a plan is
        // opened.
        SetPlan(new SiteSnapshot());
        // CheckedChanged fires only on a change, so the starting state is applied here. Advanced
        // starts unchecked, so the plain set is enabled.
        UpdateOptionSets();
    }

    #endregion

    #region Plan

    /// <summary>
    /// Reads a plan file (the XmlSerializer form of SiteSnapshot). A file that cannot be read
    /// throws and changes nothing.
    /// </summary>
    private void LoadPlan(string fileName)
    {
        SiteSnapshot plan;
        using (StreamReader reader = new StreamReader(fileName))
        {
            // The whole file is read before SetPlan, so a failure leaves the previous plan in
            // place.
            plan = (SiteSnapshot)new XmlSerializer(typeof(SiteSnapshot)).Deserialize(reader);
        }
        SetPlan(plan);
        planLabel.Text = fileName;
    }

    private void SetPlan(SiteSnapshot plan)
    {
        Records = plan;
        albums = plan.WebApps;
        files = plan.Items;
        folders = plan.Groups;
        tracks = plan.ServerGroups;
        pagesA = plan.Accounts;
        // The plan file does not fill these; they start empty for each plan.
        pagesB = new List<AccountInfo>();
        pagesC = new List<AccountInfo>();
        pagesD = new List<AccountInfo>();

        // The table's "none" entry first: the runner then skips the group step.
        foreach (ComboBox combo in new ComboBox[] { encodingCombo, formatCombo })
        {
            // Cleared first so groups of an earlier plan do not linger. Index 0 selects the "none"
            // entry.
            combo.Items.Clear();
            combo.Items.Add(StringTable.Get(-1177851891));
            foreach (SiteGroup group in tracks)
            {
                combo.Items.Add(group.GroupName);
            }
            combo.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Shows the option summary that the runner builds.
    /// </summary>
    public void ShowSummary(string text)
    {
        // The runner may call from another thread. Invoke runs this on the UI thread and waits
        // until the text is set.
        if (summaryBox.InvokeRequired)
        {
            summaryBox.Invoke(new Action<string>(ShowSummary), text);
        }
        else
        {
            summaryBox.Text = text;
        }
    }

    #endregion

    #region Licence

    /// <summary>
    /// Asks the licence server named in the settings file; any failure means unlicensed.
    /// </summary>
    private bool IsLicensed()
    {
        try
        {
            LicenseValidator validator = new LicenseValidator(Resources2.GetBytesOne(), Resources2.GetBytesTwo(), Resources2.GetBytesThree(), logger);
            // A missing LicenseServer setting reads as null. Any exception, including one from
            // here, means unlicensed.
            return validator.CheckLicense(ConfigurationManager.AppSettings["LicenseServer"], Environment.MachineName, 10);
        }
        catch (Exception ex)
        {
            logger.Log(ex.ToString(), StringTable.Get(-1177856493));
            return false;
        }
    }

    #endregion

    #region Form events

    private void backButton_Click(object sender, EventArgs e)
    {
        if (planDialog.ShowDialog(this) == DialogResult.OK)
        {
            try
            {
                LoadPlan(planDialog.FileName);
            }
            catch (Exception ex)
            {
                // XmlSerializer wraps parse errors, and the line and cause are in the inner
                // exception.
                MessageBox.Show(ex.Message + (ex.InnerException != null ? "\n" + ex.InnerException.Message : string.Empty), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    private void startButton_Click(object sender, EventArgs e)
    {
        // Both checks come before the grid is cleared, so a refused start keeps the previous
        // output.
        if (!IsLicensed())
        {
            MessageBox.Show("This copy is not licensed for this server: no migration was started.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        if (options.MajorVersion < 6)
        {
            MessageBox.Show("IIS was not found on this server.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        outputGrid.Rows.Clear();
        // Disabled so a second click cannot start a second runner or swap the plan during a run.
        startButton.Enabled = false;
        backButton.Enabled = false;
        runner = new IisPermissionRunner(this);
        runner.Start();
    }

    private void stopButton_Click(object sender, EventArgs e)
    {
        // Stop before any Start does nothing.
        if (runner != null)
        {
            runner.RequestCancel();
        }
    }

    private void aboutButton_Click(object sender, EventArgs e)
    {
        using (AboutForm about = new AboutForm())
        {
            about.ShowDialog(this);
        }
    }

    /// <summary>
    /// The runner counts a box only while it is checked and enabled, so one option set is enabled
    /// at a time.
    /// </summary>
    private void UpdateOptionSets()
    {
        bool advanced = advancedModeCheck.Checked;
        foreach (Control control in new Control[] { advancedOptionCheck, advancedCheckOne, advancedCheckTwo, exportRadioThree, exportRadioFour, exportNameBox, exportIncludeCheck, exportFormatCombo, credentialsCheck, credentialsBox })
        {
            control.Enabled = advanced;
        }
        foreach (Control control in new Control[] { exportCheckOne, exportCheckTwo, exportCheckThree, exportRadioOne, exportRadioTwo, exportPathBox })
        {
            control.Enabled = !advanced;
        }
    }

    private void advancedModeCheck_CheckedChanged(object sender, EventArgs e)
    {
        UpdateOptionSets();
    }

    #endregion

    #region Designer

    private static T Place<T>(T control, string name, string text, int x, int y, int width, int tabIndex) where T : Control
    {
        control.Name = name;
        control.Text = text;
        control.Location = new Point(x, y);
        // Text boxes and combo boxes get height 20 and the rest 22. Group boxes, the summary and
        // the grid set their own height afterwards.
        control.Size = new Size(width, control is TextBox || control is ComboBox ? 20 : 22);
        control.TabIndex = tabIndex;
        return control;
    }

    private void InitializeComponent()
    {
        this.SuspendLayout();

        this.versionLabel = Place(new Label(), "versionLabel", string.Empty, 12, 12, 200, 0);
        this.planLabel = Place(new Label(), "planLabel", "No plan loaded", 220, 12, 560, 1);
        this.backButton = Place(new Button(), "backButton", "&Open plan...", 12, 36, 110, 2);
        this.startButton = Place(new Button(), "startButton", "&Start", 130, 36, 90, 3);
        this.stopButton = Place(new Button(), "stopButton", "S&top", 228, 36, 90, 4);
        this.aboutButton = Place(new Button(), "aboutButton", "&About...", 326, 36, 90, 5);
        this.backButton.Click += new EventHandler(this.backButton_Click);
        this.startButton.Click += new EventHandler(this.startButton_Click);
        this.stopButton.Click += new EventHandler(this.stopButton_Click);
        this.aboutButton.Click += new EventHandler(this.aboutButton_Click);

        this.siteLabel = Place(new Label(), "siteLabel", "Site that receives the virtual directories:", 12, 70, 260, 6);
        this.groupCombo = Place(new ComboBox(), "groupCombo", string.Empty, 280, 68, 300, 7);
        this.usersGroupLabel = Place(new Label(), "usersGroupLabel", "Group for the virtual-directory users:", 12, 96, 260, 8);
        this.encodingCombo = Place(new ComboBox(), "encodingCombo", string.Empty, 280, 94, 300, 9);
        this.accountsGroupLabel = Place(new Label(), "accountsGroupLabel", "Group for the accounts:", 12, 122, 260, 10);
        this.formatCombo = Place(new ComboBox(), "formatCombo", string.Empty, 280, 120, 300, 11);
        foreach (ComboBox combo in new ComboBox[] { this.groupCombo, this.encodingCombo, this.formatCombo })
        {
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        this.deleteSourceCheck = Place(new CheckBox(), "deleteSourceCheck", "Update sites that already exist", 12, 150, 380, 12);
        this.statsShowCheck = Place(new CheckBox(), "statsShowCheck", "Reset the passwords of existing accounts", 12, 172, 380, 13);
        this.welcomeAgreeCheck = Place(new CheckBox(), "welcomeAgreeCheck", "Skip accounts, groups and permissions", 12, 194, 380, 14);
        this.overwriteCheck = Place(new CheckBox(), "overwriteCheck", "Add members to groups that already exist", 12, 216, 380, 15);
        this.treeShowCheck = Place(new CheckBox(), "treeShowCheck", "Apply FTP settings to existing FTP sites", 12, 238, 380, 16);
        this.keepTagsCheck = Place(new CheckBox(), "keepTagsCheck", "Enable 32-bit applications in new pools", 400, 150, 380, 17);
        this.exportSkipCheck = Place(new CheckBox(), "exportSkipCheck", "Do not add child folders of sites", 400, 172, 380, 18);
        this.trimCheck = Place(new CheckBox(), "trimCheck", "Modify rights (not read) for virtual-directory users", 400, 194, 380, 19);
        this.allowCloseCheck = Place(new CheckBox(), "allowCloseCheck", "Modify rights (not read) for site accounts", 400, 216, 380, 20);
        this.allowRetryCheck = Place(new CheckBox(), "allowRetryCheck", "Modify rights (not read) for the web server account", 400, 238, 380, 21);
        this.advancedModeCheck = Place(new CheckBox(), "advancedModeCheck", "Advanced mode: a new pool per site, run by its own identity", 12, 264, 500, 22);
        this.advancedModeCheck.CheckedChanged += new EventHandler(this.advancedModeCheck_CheckedChanged);

        this.plainBox = Place(new GroupBox(), "plainBox", "Plain mode", 12, 290, 380, 150);
        this.plainBox.Height = 150;
        this.exportCheckThree = Place(new CheckBox(), "exportCheckThree", "Give every site a new pool", 8, 18, 360, 0);
        this.exportCheckOne = Place(new CheckBox(), "exportCheckOne", "Integrated pipeline in new pools", 8, 40, 360, 1);
        this.exportCheckTwo = Place(new CheckBox(), "exportCheckTwo", "32-bit applications in new pools", 8, 62, 360, 2);
        this.exportRadioTwo = Place(new RadioButton(), "exportRadioTwo", "Name new pools after their sites", 8, 84, 360, 3);
        this.exportRadioOne = Place(new RadioButton(), "exportRadioOne", "Name new pools with this prefix:", 8, 106, 220, 4);
        this.exportPathBox = Place(new TextBox(), "exportPathBox", string.Empty, 230, 106, 138, 5);
        this.plainBox.Controls.AddRange(new Control[] { this.exportCheckThree, this.exportCheckOne, this.exportCheckTwo, this.exportRadioTwo, this.exportRadioOne, this.exportPathBox });

        this.advancedBox = Place(new GroupBox(), "advancedBox", "Advanced mode", 400, 290, 380, 240);
        this.advancedBox.Height = 240;
        this.advancedOptionCheck = Place(new CheckBox(), "advancedOptionCheck", "Modify rights (not read) for pool identities", 8, 18, 360, 0);
        this.advancedCheckOne = Place(new CheckBox(), "advancedCheckOne", "Integrated pipeline in new pools", 8, 40, 360, 1);
        this.advancedCheckTwo = Place(new CheckBox(), "advancedCheckTwo", "32-bit applications in new pools", 8, 62, 360, 2);
        this.exportRadioFour = Place(new RadioButton(), "exportRadioFour", "Name new pools after their sites", 8, 84, 360, 3);
        this.exportRadioThree = Place(new RadioButton(), "exportRadioThree", "Name new pools with this prefix:", 8, 106, 220, 4);
        this.exportNameBox = Place(new TextBox(), "exportNameBox", string.Empty, 230, 106, 138, 5);
        this.exportIncludeCheck = Place(new CheckBox(), "exportIncludeCheck", "Runtime version of new pools:", 8, 130, 220, 6);
        this.exportFormatCombo = Place(new ComboBox(), "exportFormatCombo", string.Empty, 230, 130, 138, 7);
        this.exportFormatCombo.DropDownStyle = ComboBoxStyle.DropDownList;
        this.credentialsCheck = Place(new CheckBox(), "credentialsCheck", "On site folders keep only the site accounts and:", 8, 156, 360, 8);
        this.credentialsBox = Place(new TextBox(), "credentialsBox", string.Empty, 26, 180, 342, 9);
        this.advancedBox.Controls.AddRange(new Control[] { this.advancedOptionCheck, this.advancedCheckOne, this.advancedCheckTwo, this.exportRadioFour, this.exportRadioThree, this.exportNameBox, this.exportIncludeCheck, this.exportFormatCombo, this.credentialsCheck, this.credentialsBox });

        this.summaryBox = Place(new TextBox(), "summaryBox", string.Empty, 12, 446, 380, 23);
        this.summaryBox.Multiline = true;
        this.summaryBox.ReadOnly = true;
        this.summaryBox.ScrollBars = ScrollBars.Vertical;
        this.summaryBox.Height = 84;

        this.elapsedLabel = Place(new Label(), "elapsedLabel", string.Empty, 12, 538, 768, 24);
        this.progressBar = Place(new ProgressBar(), "progressBar", string.Empty, 12, 560, 768, 25);
        this.secondProgressBar = Place(new ProgressBar(), "secondProgressBar", string.Empty, 12, 586, 768, 26);

        this.outputGrid = Place(new DataGridView(), "outputGrid", string.Empty, 12, 614, 768, 27);
        this.outputGrid.Height = 200;
        this.outputGrid.AllowUserToAddRows = false;
        this.outputGrid.ReadOnly = true;
        this.outputGrid.Columns.Add("timeColumn", "Time");
        this.outputGrid.Columns.Add("groupColumn", "Group");
        this.outputGrid.Columns.Add("actionColumn", "Action");
        this.outputGrid.Columns.Add("stateColumn", "State");
        this.outputGrid.Columns.Add("messageColumn", "Message");

        this.planDialog = new OpenFileDialog();
        this.planDialog.Filter = "Migration plan (*.xml)|*.xml";

        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(792, 826);
        this.Controls.AddRange(new Control[] { this.versionLabel, this.planLabel, this.backButton, this.startButton, this.stopButton, this.aboutButton, this.siteLabel, this.groupCombo, this.usersGroupLabel, this.encodingCombo, this.accountsGroupLabel, this.formatCombo, this.deleteSourceCheck, this.statsShowCheck, this.welcomeAgreeCheck, this.overwriteCheck, this.treeShowCheck, this.keepTagsCheck, this.exportSkipCheck, this.trimCheck, this.allowCloseCheck, this.allowRetryCheck, this.advancedModeCheck, this.plainBox, this.advancedBox, this.summaryBox, this.elapsedLabel, this.progressBar, this.secondProgressBar, this.outputGrid });
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.Name = "MainForm";
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "IIS migration";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}

#endregion
