using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Principal;

#region Main Window

public sealed partial class MainForm2 : Form
{
    #region Variables

    private IContainer components;
    private Button button5;
    private Label label10;
    private Label label2;
    private Label label4;

    #endregion

    #region Constructor

    public MainForm2()
    {
        InitializeComponent();
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Disposes the designer container only on an explicit dispose; on finalization only the base
    /// form is released.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion
}

#endregion
