/*
 * Shows a fixed-size dialog with the product version and two text fields whose contents are kept
 * in a file between runs. On Load, InfoE_Load sets the version label and, when the file exists,
 * copies its first two lines into the two boxes. The button writes both boxes back, trimmed and in
 * the same order, then closes the dialog. Each link label passes its own text to the shell when
 * clicked.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Security.Principal;
using System.Diagnostics;

#region Info Window

public sealed class AboutForm : Form
{
    #region Variables

    private IContainer components;
    private Label label7;
    public Label VersionLabel;
    private Label label9;
    private Label label3;
    private TextBox textBox1;
    private TextBox textBox2;
    private Button button1;
    private LinkLabel linkLabel1;
    private LinkLabel linkLabel2;
    private Label label1;

    #endregion

    #region Constructor

    public AboutForm()
    {
        InitializeComponent();
    }

    #endregion

    #region Form events

    private void button1_Click(object sender, EventArgs e)
    {
        try
        {
            // The file is overwritten on each save. On a write error the message box appears and
            // the dialog still closes, so the typed text is not saved.
            using (StreamWriter writer = new StreamWriter(StringTable.Get(-1177852302)))
            {
                writer.WriteLine(textBox1.Text.Trim());
                writer.WriteLine(textBox2.Text.Trim());
                writer.Close();
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(StringTable.Get(-1177852320) + ex.Message, StringTable.Get(-1177849823), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        Close();
    }

    private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        Process.Start(linkLabel1.Text);
    }

    private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        Process.Start(linkLabel2.Text);
    }

    private void InfoE_Load(object sender, EventArgs e)
    {
        //Get the application product version from the file version info resource data
        VersionLabel.Text = Application.ProductVersion;

        //Do we have a text to read already?
        if (File.Exists(StringTable.Get(-1177852302)))
        {
            using (StreamReader reader = new StreamReader(StringTable.Get(-1177852302)))
            {
                string line = string.Empty;
                int lineIndex = 0;
                while ((line = reader.ReadLine()) != null)
                {
                    if (lineIndex == 0)
                    {
                        textBox1.Text = line.Trim();
                    }
                    if (lineIndex == 1)
                    {
                        textBox2.Text = line.Trim();
                    }
                    if (lineIndex > 10)
                    {
                        break;
                    }
                    lineIndex++;
                }
                reader.Close();
            }
        }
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

    /// <summary>
    /// Wires the button's Click, both LinkClicked events and the form's Load to the handlers above;
    /// control names and texts come from StringTable.
    /// </summary>
    private void InitializeComponent()
    {
        this.label7 = new Label();
        this.VersionLabel = new Label();
        this.label9 = new Label();
        this.label3 = new Label();
        this.textBox1 = new TextBox();
        this.textBox2 = new TextBox();
        this.button1 = new Button();
        this.linkLabel1 = new LinkLabel();
        this.linkLabel2 = new LinkLabel();
        this.label1 = new Label();
        this.SuspendLayout();

        this.label7.AutoSize = true;
        this.label7.Font = new Font(StringTable.Get(-1177857752), 13.95918F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
        this.label7.Location = new Point(13, 13);
        this.label7.Name = StringTable.Get(-1177857773);
        this.label7.Size = new Size(224, 24);
        this.label7.TabIndex = 0;
        this.label7.Text = StringTable.Get(-1177852331);

        this.VersionLabel.AutoSize = true;
        this.VersionLabel.Location = new Point(323, 9);
        this.VersionLabel.Name = StringTable.Get(-1177852365);
        this.VersionLabel.Size = new Size(31, 13);
        this.VersionLabel.TabIndex = 1;
        this.VersionLabel.Text = StringTable.Get(-1177852384);

        this.label9.AutoSize = true;
        this.label9.Location = new Point(14, 66);
        this.label9.Name = StringTable.Get(-1177857888);
        this.label9.Size = new Size(29, 13);
        this.label9.TabIndex = 2;
        this.label9.Text = StringTable.Get(-1177856265);

        this.label3.AutoSize = true;
        this.label3.Location = new Point(14, 105);
        this.label3.Name = StringTable.Get(-1177852388);
        this.label3.Size = new Size(25, 13);
        this.label3.TabIndex = 3;
        this.label3.Text = StringTable.Get(-1177852407);

        this.textBox1.Location = new Point(17, 82);
        this.textBox1.Name = StringTable.Get(-1177852413);
        this.textBox1.Size = new Size(457, 20);
        this.textBox1.TabIndex = 4;

        this.textBox2.Location = new Point(17, 122);
        this.textBox2.Name = StringTable.Get(-1177852431);
        this.textBox2.Size = new Size(457, 20);
        this.textBox2.TabIndex = 5;

        this.button1.Location = new Point(208, 148);
        this.button1.Name = StringTable.Get(-1177857728);
        this.button1.Size = new Size(75, 23);
        this.button1.TabIndex = 6;
        this.button1.Text = StringTable.Get(-1177852434);
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new EventHandler(this.button1_Click);

        this.linkLabel1.AutoSize = true;
        this.linkLabel1.Location = new Point(14, 46);
        this.linkLabel1.Name = StringTable.Get(-1177852441);
        this.linkLabel1.Size = new Size(104, 13);
        this.linkLabel1.TabIndex = 7;
        this.linkLabel1.TabStop = true;
        this.linkLabel1.Text = StringTable.Get(-1177852472);
        this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);

        this.linkLabel2.AutoSize = true;
        this.linkLabel2.Location = new Point(366, 46);
        this.linkLabel2.Name = StringTable.Get(-1177852495);
        this.linkLabel2.Size = new Size(108, 13);
        this.linkLabel2.TabIndex = 8;
        this.linkLabel2.TabStop = true;
        this.linkLabel2.Text = StringTable.Get(-1177852510);
        this.linkLabel2.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);

        this.label1.AutoSize = true;
        this.label1.Location = new Point(323, 24);
        this.label1.Name = StringTable.Get(-1177852533);
        this.label1.Size = new Size(151, 13);
        this.label1.TabIndex = 9;
        this.label1.Text = StringTable.Get(-1177852552);

        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(486, 177);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.linkLabel2);
        this.Controls.Add(this.linkLabel1);
        this.Controls.Add(this.button1);
        this.Controls.Add(this.textBox2);
        this.Controls.Add(this.textBox1);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label9);
        this.Controls.Add(this.VersionLabel);
        this.Controls.Add(this.label7);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.Get(-1177852583);
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = StringTable.Get(-1177852587);
        this.Load += new EventHandler(this.InfoE_Load);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}

#endregion
