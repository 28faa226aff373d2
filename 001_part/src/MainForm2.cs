/*
 * Builds a 300 by 140 window with one 75 by 23 button and three auto-sized labels at x 12: the
 * labels at y 12, 40 and 68 and the button at y 100. InitializeComponent runs from the constructor
 * and sets only positions, names and sizes.
 */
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

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Designer

    private void InitializeComponent()
    {
        this.button5 = new Button();
        this.label10 = new Label();
        this.label2 = new Label();
        this.label4 = new Label();
        this.SuspendLayout();

        this.button5.Location = new System.Drawing.Point(12, 100);
        this.button5.Name = "button5";
        this.button5.Size = new System.Drawing.Size(75, 23);
        this.button5.TabIndex = 0;

        this.label10.AutoSize = true;
        this.label10.Location = new System.Drawing.Point(12, 12);
        this.label10.Name = "label10";

        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(12, 40);
        this.label2.Name = "label2";

        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(12, 68);
        this.label4.Name = "label4";

        this.ClientSize = new System.Drawing.Size(300, 140);
        this.Controls.Add(this.button5);
        this.Controls.Add(this.label10);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label4);
        this.Name = "MainForm2";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}

#endregion
