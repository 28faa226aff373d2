/*
 * Keeps the logger, a caption, several UI controls and a site snapshot for status reporting. The
 * constructor stores each reference as given. Three private delegate types match handlers that
 * take a text, a control with a state, or a flag.
 */
using Ionic.Zip;
using Microsoft.Web.Administration;
using System.Windows.Forms;

sealed class StatusUpdater
{
    #region Variables

    private delegate void TextUpdateHandler(string text);
    private delegate void ControlStateHandler(Control control, bool state);
    private delegate void FlagUpdateHandler(bool flag);
    private DailyFileLogger logger;
    private string caption = string.Empty;
    private Label statusLabel = null;
    private TextBox outputBox = null;
    private Panel panel = null;
    private Button button = null;
    private ToolStripStatusLabel toolStripLabel = null;
    private SiteSnapshot snapshot = null;

    #endregion

    #region Constructor

    /// <summary>
    /// Arguments are stored without checks, so any field may hold null.
    /// </summary>
    public StatusUpdater(DailyFileLogger log, string captionText, Label label, TextBox textBox, Button actionButton, Panel container, SiteSnapshot siteSnapshot, ToolStripStatusLabel stripLabel)
    {
        logger = log;
        caption = captionText;
        statusLabel = label;
        outputBox = textBox;
        button = actionButton;
        panel = container;
        snapshot = siteSnapshot;
        toolStripLabel = stripLabel;
    }

    #endregion
}
