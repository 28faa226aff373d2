/*
 * A window that reads a tab-separated password file into pwd_list and offers its usernames,
 * filtered by type and text, as a checked list. Ticked names are copied into a tree grouped by
 * type text, and Start runs one ChangeInfo per name in that tree. Data flows from the file into
 * pwd_list, then into cmbTypeUsers and chkUsers, then into tvFixList, and finally to ChangeInfo.
 * Usernames serve as keys throughout: tree nodes are keyed by them, and lookups take the first
 * entry with a matching name. One Logger is shared by all changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.DirectoryServices;
using Microsoft.Win32;

namespace FixPwd
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Entries of the loaded file; load_file clears them first, so picking a second file
        /// replaces the lines of the first.
        /// </summary>
        private List<PwdItemInfo> pwd_list = new List<PwdItemInfo>();
        private Logger log;

        public Form1()
        {
            InitializeComponent();
            // The prefix "fp" names the daily log files. The one instance lives as long as the
            // form and is handed to every ChangeInfo.
            log = new Logger("fp");
        }

        // select password file
        private void btnPwdFile_Click(object sender, EventArgs e)
        {
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The order matters: entries are loaded, the type list is built from them, and
                // then the user list is filled for the selected type.
                this.txtPwdFile.Text = openFileDialog1.FileName;
                load_file();
                fill_list_select();
                fill_list_users();
            }
        }

        // read password file
        private void load_file()
        {
            // If the file is missing, the entries of the previously loaded file stay in place.
            if (File.Exists(this.txtPwdFile.Text))
            {
                pwd_list.Clear();
                try
                {
                    using (StreamReader sr = new StreamReader(this.txtPwdFile.Text))
                    {
                        string line = "";
                        while ((line = sr.ReadLine()) != null)
                        {
                            // A line with fewer than three tab-separated fields adds no entry.
                            string[] src = line.Trim().Split('\t');
                            PwdItemInfo el = new PwdItemInfo();
                            if (src.Length >= 3)
                            {
                                // Brackets are removed, so "[FTP user]" becomes "FTP user" and
                                // maps to UTYPE_FTPUSER. Any unrecognised text counts as a Windows
                                // user and keeps its text as its group name.
                                el.TypeTxtUser = src[0].Trim().Replace("[", "").Replace("]", "");
                                switch (el.TypeTxtUser)
                                {
                                    case "Anonymouse user":
                                        el.TypeUser = PwdConst.UTYPE_ANONYMOUSE;
                                        break;

                                    case "FTP user":
                                        el.TypeUser = PwdConst.UTYPE_FTPUSER;
                                        break;
                                    
                                    default :
                                        el.TypeUser = PwdConst.UTYPE_WINUSER;
                                        break;
                                }

                                // Fields after the third are ignored.
                                el.Username = src[1].Trim();
                                el.Password = src[2].Trim();

                                pwd_list.Add(el);
                            }
                        }
                        
                        sr.Close();
                    }
                }
                catch (Exception ex)
                {
                    // On a read error, the entries read before the error remain in pwd_list.
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        // fill types users
        private void fill_list_select()
        {
            bool anon = false;
            bool ftp = false;

            this.cmbTypeUsers.Items.Clear();
            this.cmbTypeUsers.Items.Add("[--- All users ---]");
            
            // Anonymous and FTP get one bracketed entry each, named after the first such line;
            // each Windows-user type text is added once, as it is.
            foreach (PwdItemInfo el in this.pwd_list)
            {
                if ( el.TypeUser == PwdConst.UTYPE_ANONYMOUSE && anon == false )
                {
                    this.cmbTypeUsers.Items.Add("[--- " + el.TypeTxtUser + " ---]");
                    anon = true;
                }

                if (el.TypeUser == PwdConst.UTYPE_FTPUSER && ftp == false)
                {
                    this.cmbTypeUsers.Items.Add("[--- " + el.TypeTxtUser + " ---]");
                    ftp = true;
                }

                if ( el.TypeUser == PwdConst.UTYPE_WINUSER && !this.cmbTypeUsers.Items.Contains(el.TypeTxtUser) )
                {
                    this.cmbTypeUsers.Items.Add(el.TypeTxtUser);
                }
            }

            this.cmbTypeUsers.Sorted = true;
            // Setting SelectedIndex raises SelectedIndexChanged, which already refills the user
            // list before the caller's own fill_list_users call.
            this.cmbTypeUsers.SelectedIndex = 0;
        }

        // fill listview users
        private void fill_list_users()
        {
            if (this.cmbTypeUsers.Items.Count > 0)
            {
                if (this.cmbTypeUsers.SelectedItem != null)
                {
                    this.chkUsers.Items.Clear();

                    string filter = this.txtFilter.Text.Trim();
                    string type = this.cmbTypeUsers.SelectedItem.ToString();
                    int utype = PwdConst.UTYPE_WINUSER;

                    // The type is found by substring in the displayed entry; for example, "[---
                    // FTP user ---]" selects FTP. Windows-user entries fall through to
                    // UTYPE_WINUSER, so picking any of them lists every Windows-user line.
                    if (type.IndexOf("FTP user") >= 0)
                    {
                        utype = PwdConst.UTYPE_FTPUSER;
                    }

                    if (type.IndexOf("All users") >= 0 )
                    {
                        utype = PwdConst.UTYPE_ALL;
                    }

                    if (type.IndexOf("Anonymouse user") >= 0)
                    {
                        utype = PwdConst.UTYPE_ANONYMOUSE;
                    }

                    foreach (PwdItemInfo el in this.pwd_list)
                    {
                        PwdItemInfo s = null;

                        switch (utype)
                        {
                            case PwdConst.UTYPE_ALL:
                                s = el;
                                break;

                            default :
                                if (el.TypeUser == utype) { s = el; }
                                break;
                        }

                        if (s != null)
                        {
                            // Contains compares with case sensitivity. Every listed user starts
                            // ticked, and an empty filter lists every entry of the chosen type.
                            if (s.Username.Contains(filter))
                            {
                                this.chkUsers.Items.Add(s.Username, true);
                            }
                            else
                            {
                                if (String.IsNullOrEmpty(filter))
                                {
                                    this.chkUsers.Items.Add(s.Username, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        // select filter users
        private void btnFilter_Click(object sender, EventArgs e)
        {
            fill_list_users();
        }

        // change type user
        private void cmbTypeUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            fill_list_users();
        }

        // selec all users
        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            bool ch = false;
            Button btn = sender as Button;
            // The Tag decides the action: "1" ticks every item and "2" clears them, so both
            // buttons share this handler.
            ch = btn.Tag.ToString() == "1";

            for ( int i = 0; i < this.chkUsers.Items.Count; i ++ )
            {
                this.chkUsers.SetItemChecked(i, ch);
            }
        }

        // select deselect all users
        private void btnDeselectAll_Click(object sender, EventArgs e)
        {
            // Passes on its own sender, so the Tag read is "2".
            btnSelectAll_Click(sender, e);
        }

        // add users to fix.list
        private void btnAddFixList_Click(object sender, EventArgs e)
        {
            for ( int chk = 0; chk < this.chkUsers.CheckedItems.Count; chk ++ )
            {
                string user = this.chkUsers.CheckedItems[chk].ToString();
                // user is not found in list
                TreeNode[] src_user = this.tvFixList.Nodes.Find(user, true);
                if ( src_user.Length == 0 )
                {
                    // If several entries share a username, the first one supplies the type.
                    PwdItemInfo src = this.pwd_list.Find(a => a.Username == user);
                    string type = src.TypeTxtUser;

                    // find type user
                    TreeNode[] src_type = this.tvFixList.Nodes.Find(type, false);
                    if (src_type.Length > 0)
                    {
                        src_type[0].Nodes.Add(user, user);
                    }
                    else
                    {
                        // create new node
                        TreeNode tn = this.tvFixList.Nodes.Add(type, type);
                        tn.Nodes.Add(user, user);
                    }
                    
                } 
            }
        }

        // exit from app
        private void btnExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        // start process change password
        private void btnStart_Click(object sender, EventArgs e)
        {
            // An empty tree does nothing and shows no message.
            if ( this.tvFixList.Nodes.Count > 0 )
            {
                foreach ( TreeNode tn in this.tvFixList.Nodes )
                {
                    foreach ( TreeNode item in tn.Nodes )
                    {
                        // Each child node's text is used as the username. Changes run one after
                        // another on the UI thread, and their statuses are not read back, so "Done
                        // !" appears whatever the outcome and results appear only in the log.
                        PwdItemInfo src = this.pwd_list.Find(a => a.Username == item.Text);
                        if ( src != null )
                        {
                            // When the checkbox is ticked, which it is by default, the local
                            // account password is not changed.
                            ChangeInfo c = new ChangeInfo(src, this.log, this.chkAdUsers.Checked );
                            c.Exec();
                        }
                    }
                }

                MessageBox.Show("Done !", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        // clear fix list
        private void btnClearFixList_Click(object sender, EventArgs e)
        {
            this.tvFixList.Nodes.Clear();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // read IIS version from registry
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\InetStp", false))
            {
                if (reg != null)
                {
                    // If the InetStp key is missing, the label keeps its "Not connected" text.
                    int major = (int)reg.GetValue("MajorVersion", 0);
                    int minor = (int)reg.GetValue("MinorVersion", 0);
                    this.lblIIS.Text = major.ToString() + "." + minor.ToString() + " " + ( Environment.Is64BitOperatingSystem ? "x64" : "x32" );
                }
            }

            // The file dialog opens in the application folder.
            this.openFileDialog1.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
