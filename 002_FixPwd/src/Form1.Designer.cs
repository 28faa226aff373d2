namespace FixPwd
{
    partial class Form1
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.lblIIS = new System.Windows.Forms.Label();
            this.btnPwdFile = new System.Windows.Forms.Button();
            this.txtPwdFile = new System.Windows.Forms.TextBox();
            this.chkUsers = new System.Windows.Forms.CheckedListBox();
            this.btnAddFixList = new System.Windows.Forms.Button();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.btnFilter = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnClearFixList = new System.Windows.Forms.Button();
            this.tvFixList = new System.Windows.Forms.TreeView();
            this.cmbTypeUsers = new System.Windows.Forms.ComboBox();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnDeselectAll = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.chkAdUsers = new System.Windows.Forms.CheckBox();

            this.SuspendLayout();

            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.081633F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(12, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(27, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "IIS:";

            this.lblIIS.AutoSize = true;
            this.lblIIS.Location = new System.Drawing.Point(45, 14);
            this.lblIIS.Name = "lblIIS";
            this.lblIIS.Size = new System.Drawing.Size(78, 13);
            this.lblIIS.TabIndex = 1;
            this.lblIIS.Text = "Not connected";

            this.btnPwdFile.Location = new System.Drawing.Point(13, 39);
            this.btnPwdFile.Name = "btnPwdFile";
            this.btnPwdFile.Size = new System.Drawing.Size(75, 23);
            this.btnPwdFile.TabIndex = 3;
            this.btnPwdFile.Text = "&Pwd. file ...";
            this.btnPwdFile.UseVisualStyleBackColor = true;
            this.btnPwdFile.Click += new System.EventHandler(this.btnPwdFile_Click);

            this.txtPwdFile.Location = new System.Drawing.Point(104, 39);
            this.txtPwdFile.Name = "txtPwdFile";
            this.txtPwdFile.ReadOnly = true;
            this.txtPwdFile.Size = new System.Drawing.Size(458, 20);
            this.txtPwdFile.TabIndex = 4;
            this.txtPwdFile.Text = "C:\\pwd.txt";

            this.chkUsers.FormattingEnabled = true;
            this.chkUsers.Location = new System.Drawing.Point(13, 104);
            this.chkUsers.Name = "chkUsers";
            this.chkUsers.Size = new System.Drawing.Size(549, 214);
            this.chkUsers.TabIndex = 9;

            this.btnAddFixList.Location = new System.Drawing.Point(406, 324);
            this.btnAddFixList.Name = "btnAddFixList";
            this.btnAddFixList.Size = new System.Drawing.Size(75, 23);
            this.btnAddFixList.TabIndex = 10;
            this.btnAddFixList.Text = "&Add to fix.list";
            this.btnAddFixList.UseVisualStyleBackColor = true;
            this.btnAddFixList.Click += new System.EventHandler(this.btnAddFixList_Click);

            this.txtFilter.Location = new System.Drawing.Point(347, 78);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(136, 20);
            this.txtFilter.TabIndex = 12;

            this.btnFilter.Location = new System.Drawing.Point(487, 75);
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.Size = new System.Drawing.Size(75, 23);
            this.btnFilter.TabIndex = 13;
            this.btnFilter.Text = "&Filter";
            this.btnFilter.UseVisualStyleBackColor = true;
            this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);

            this.btnStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.081633F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnStart.Location = new System.Drawing.Point(141, 571);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 14;
            this.btnStart.Text = "St&art";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);

            this.btnExit.Location = new System.Drawing.Point(487, 571);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 23);
            this.btnExit.TabIndex = 15;
            this.btnExit.Text = "&Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);

            this.btnClearFixList.Location = new System.Drawing.Point(487, 324);
            this.btnClearFixList.Name = "btnClearFixList";
            this.btnClearFixList.Size = new System.Drawing.Size(75, 23);
            this.btnClearFixList.TabIndex = 16;
            this.btnClearFixList.Text = "&Clear fix.list";
            this.btnClearFixList.UseVisualStyleBackColor = true;
            this.btnClearFixList.Click += new System.EventHandler(this.btnClearFixList_Click);

            this.tvFixList.Location = new System.Drawing.Point(13, 353);
            this.tvFixList.Name = "tvFixList";
            this.tvFixList.Size = new System.Drawing.Size(549, 212);
            this.tvFixList.TabIndex = 11;

            this.cmbTypeUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTypeUsers.FormattingEnabled = true;
            this.cmbTypeUsers.Items.AddRange(new object[] {
            "--- All users ---"});
            this.cmbTypeUsers.Location = new System.Drawing.Point(13, 77);
            this.cmbTypeUsers.Name = "cmbTypeUsers";
            this.cmbTypeUsers.Size = new System.Drawing.Size(328, 21);
            this.cmbTypeUsers.Sorted = true;
            this.cmbTypeUsers.TabIndex = 17;
            this.cmbTypeUsers.SelectedIndexChanged += new System.EventHandler(this.cmbTypeUsers_SelectedIndexChanged);

            this.btnSelectAll.Location = new System.Drawing.Point(13, 325);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(75, 23);
            this.btnSelectAll.TabIndex = 18;
            this.btnSelectAll.Tag = "1";
            this.btnSelectAll.Text = "&Select all";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);

            this.btnDeselectAll.Location = new System.Drawing.Point(95, 324);
            this.btnDeselectAll.Name = "btnDeselectAll";
            this.btnDeselectAll.Size = new System.Drawing.Size(75, 23);
            this.btnDeselectAll.TabIndex = 19;
            this.btnDeselectAll.Tag = "2";
            this.btnDeselectAll.Text = "&Deselect all";
            this.btnDeselectAll.UseVisualStyleBackColor = true;
            this.btnDeselectAll.Click += new System.EventHandler(this.btnDeselectAll_Click);

            this.openFileDialog1.Filter = "Passwords|*.txt";

            this.chkAdUsers.AutoSize = true;
            this.chkAdUsers.Checked = true;
            this.chkAdUsers.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAdUsers.Location = new System.Drawing.Point(15, 571);
            this.chkAdUsers.Name = "chkAdUsers";
            this.chkAdUsers.Size = new System.Drawing.Size(126, 17);
            this.chkAdUsers.TabIndex = 20;
            this.chkAdUsers.Text = "AcitveDirectory users";
            this.chkAdUsers.UseVisualStyleBackColor = true;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(575, 597);
            this.Controls.Add(this.chkAdUsers);
            this.Controls.Add(this.btnDeselectAll);
            this.Controls.Add(this.btnSelectAll);
            this.Controls.Add(this.cmbTypeUsers);
            this.Controls.Add(this.btnClearFixList);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnFilter);
            this.Controls.Add(this.txtFilter);
            this.Controls.Add(this.tvFixList);
            this.Controls.Add(this.btnAddFixList);
            this.Controls.Add(this.chkUsers);
            this.Controls.Add(this.txtPwdFile);
            this.Controls.Add(this.btnPwdFile);
            this.Controls.Add(this.lblIIS);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GARMEVIA: FixPasswords";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblIIS;
        private System.Windows.Forms.Button btnPwdFile;
        private System.Windows.Forms.TextBox txtPwdFile;
        private System.Windows.Forms.CheckedListBox chkUsers;
        private System.Windows.Forms.Button btnAddFixList;
        private System.Windows.Forms.TextBox txtFilter;
        private System.Windows.Forms.Button btnFilter;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnClearFixList;
        private System.Windows.Forms.TreeView tvFixList;
        private System.Windows.Forms.ComboBox cmbTypeUsers;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.Button btnDeselectAll;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        public System.Windows.Forms.CheckBox chkAdUsers;
    }
}
