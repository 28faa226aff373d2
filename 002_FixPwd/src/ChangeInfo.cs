/*
 * Changes one account's password on this machine and in the IIS anonymous-authentication settings
 * of every site that runs as that account. Exec first sets the local Windows password, unless
 * Active Directory mode is on. It then reads the IIS major version from the registry and picks one
 * of two paths. For 6 it uses the ADSI metabase path, and for 7 or 8 it uses ServerManager. Each
 * path lists the sites with their anonymous user, then rewrites the sites whose user matches. The
 * result goes into status, which Status() returns; it reads as in queue until Exec has run.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using Microsoft.Web.Administration;
using Microsoft.Win32;

namespace FixPwd
{
    public class ChangeInfo
    {
        private PwdItemInfo pwd = null; // user data
        private Logger log = null; // log instance
        private bool ad_enable = false; // if true, users are ActiveDirectory users and the local user password is not changed

        // 0 - done
        // 1 - error
        // 3 - in queue
        private int status = PwdConst.STATUS_IN_QUEUE; // status pwd change

        /// <summary>
        /// The logger may be null; log_write then drops every message.
        /// </summary>
        public ChangeInfo(PwdItemInfo item, Logger l = null, bool ad = false  )
        {
            pwd = item;
            log = l;
            ad_enable = ad;
        }


        // change password
        public void Exec()
        {
            bool st_site = false;
            // In Active Directory mode st_user starts true, so the local account step is skipped
            // and the IIS update still runs.
            bool st_user = ad_enable;

            if (!ad_enable)
            {
                st_user = change_user_password();
            }

            if ( st_user )
            {
                // Any other major version, such as 10, matches no case, so st_site stays false and
                // the status becomes error.
                switch (check_version_iis())
                {
                    case 6:
                        {
                            st_site = change_pwd_iis_6();
                        }
                        break;

                    case 7:
                    case 8:
                        {
                            st_site = change_pwd_iis_7();
                        }
                        break;
                }
                status = st_site ? PwdConst.STATUS_OK : PwdConst.STATUS_ERROR;
            }
            else {
                status = PwdConst.STATUS_ERROR;
            }
        }

        // get sites from IIS v.6.0 - 5.1
        private List<IIsSite> get_sites_iis6()
        {
            List<IIsSite> ret = new List<IIsSite>();

            string iis_admin = "IIS://localhost/W3SVC";
            // Enumerates the children of the W3SVC metabase node. Only IIsWebServer children that
            // have a ServerComment become entries, and "/ROOT" is appended so the update writes
            // the site's root node.
            DirectoryEntry de = new DirectoryEntry(iis_admin);
            foreach (DirectoryEntry e in de.Children)
            {
                if (e.SchemaClassName == "IIsWebServer")
                {
                    // is web site
                    if (e.Properties["ServerComment"].Value != null)
                    {
                        IIsSite el = new IIsSite();
                        el.SiteName = e.Properties["ServerComment"].Value.ToString();
                        el.SitePath = e.Path + "/ROOT";

                        // anonymous username
                        if (e.Properties["AnonymousUserName"].Value != null)
                        {
                            // Without an AnonymousUserName the user stays "", which matches no
                            // non-empty username.
                            el.AnonymouseUser = e.Properties["AnonymousUserName"].Value.ToString();
                        }

                        ret.Add(el);
                    }
                }
                e.Dispose();
            }
            de.Dispose();

            return ret;
        }


        // change password in IIS 6.0, 5.1
        private bool change_pwd_iis_6()
        {
            bool st = false;

            List<IIsSite> src = get_sites_iis6();
            foreach (IIsSite el in src)
            {
                // The match ignores case; the stored name is then rewritten with pwd.Username's
                // exact casing.
                if (el.AnonymouseUser.Equals(pwd.Username, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        using (DirectoryEntry site = new DirectoryEntry(el.SitePath))
                        {
                            site.Properties["AnonymousUserName"].Value = pwd.Username;
                            site.Properties["AnonymousUserPass"].Value = pwd.Password;
                            site.CommitChanges();
                        }
                        // st reflects only the last matching site. For example, if site A succeeds
                        // and then B fails, the result is false; if no site matches, it stays
                        // false.
                        st = true;

                        log_write("INFO\tUpdate password on site " + el.SiteName + " [" + el.SitePath + "], username [" + pwd.Username + "]");
                    }
                    catch (Exception ed)
                    {
                        log_write("ERROR\tUpdate password on site " + el.SiteName + " [" + el.SitePath + "], username [" + pwd.Username + "] - " + ed.Message);
                        st = false;
                    }
                }
            }

            return st;
        }

        // get sites from IIS v.7.0, 7.5, 8.0
        private List<IIsSite> get_sites_iis7()
        {
            List<IIsSite> ret = new List<IIsSite>();
            using (ServerManager sm = new ServerManager())
            {
                Configuration conf = sm.GetApplicationHostConfiguration();
                foreach (Site site in sm.Sites)
                {
                    // Passing the site name returns the anonymousAuthentication section as it
                    // applies to that site.
                    ConfigurationSection sec = conf.GetSection("system.webServer/security/authentication/anonymousAuthentication", site.Name);
                    if (sec != null)
                    {
                        // Sites whose section has no userName are left out, so they can never
                        // match.
                        if (sec["userName"] != null)
                        {
                            // find anon auth
                            IIsSite el = new IIsSite();
                            el.SiteName = site.Name;
                            el.AnonymouseUser = sec["userName"].ToString();
                            ret.Add(el);
                        }
                    }
                }
            }
            return ret;
        }

        // change password in IIS 7.0, 7.5, 8.0
        private bool change_pwd_iis_7()
        {
            bool st = false;

            List<IIsSite> src = get_sites_iis7();
            foreach (IIsSite el in src)
            {
                if (el.AnonymouseUser.Equals(pwd.Username, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // A fresh ServerManager is opened for each matching site, and each one
                        // commits only that site's section.
                        using (ServerManager sm = new ServerManager())
                        {
                            Configuration conf = sm.GetApplicationHostConfiguration();
                            ConfigurationSection sec = conf.GetSection("system.webServer/security/authentication/anonymousAuthentication", el.SiteName);
                            sec["userName"] = pwd.Username;
                            sec["password"] = pwd.Password;
                            sm.CommitChanges();
                        }

                        st = true;

                        log_write("INFO\tUpdate password on site " + el.SiteName + " , username [" + pwd.Username + "]");
                    }
                    catch (Exception ed)
                    {
                        log_write("ERROR\tUpdate password on site " + el.SiteName + " , username [" + pwd.Username + "] - " + ed.Message);
                        st = false;
                    }

                }
            }
            return st;
        }

        // check version IIS
        private int check_version_iis()
        {
            // The default of 6 means a missing key or a failed read takes the IIS 6 path.
            int m = 6;

            // read IIS version from registry
            try
            {
                using (RegistryKey reg = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\InetStp", false ) )
                {
                    if (reg != null)
                    {
                        // If MajorVersion is absent, 0 is returned, which no case in Exec handles.
                        int major = (int)reg.GetValue("MajorVersion", 0);
                        int minor = (int)reg.GetValue("MinorVersion", 0);

                        m = major;
                    }
                }
            }
            catch (Exception e)
            {
                this.log_write("ERROR\tVersion IIS: " + e.Data.ToString());
            }

            return m;
        }

        // write line to logs
        private void log_write(string line)
        {
            if ( this.log != null )
            {
                this.log.Write(line);
            }
        }

        // change user password
        private bool change_user_password()
        {
            bool st = false;

            string s_username = pwd.Username;
            string s_password = pwd.Password;

            try
            {
                // Binds to the local computer through the WinNT provider. Children.Find throws
                // when no such user exists, and the catch below then leaves st false.
                using (DirectoryEntry myDirectoryEntry = new DirectoryEntry("WinNT://" + Environment.MachineName + ",Computer"))
                using (DirectoryEntry User = myDirectoryEntry.Children.Find(s_username, "User"))
                {
                    User.Invoke("SetPassword", new object[] { s_password });
                    // The flags the account has are kept, and DONT_EXPIRE_PASSWD is added to them.
                    User.Invoke("Put", new object[] { "UserFlags", (int)User.Properties["UserFlags"].Value | 0x10000 }); // DONT_EXPIRE_PASSWD 
                    User.CommitChanges();
                }

                st = true;

                this.log_write("INFO\tUpdated user: [" + s_username + "]");

            }
            catch (Exception e)
            {
                this.log_write("ERROR\tUpdate user: [" + s_username + "] - " + e.Message.ToString());
            }

            return st;
        }

        /// <summary>
        /// Returns the code set by Exec: OK, error, or in queue if Exec has not run yet.
        /// </summary>
        public int Status()
        {
            int ret = PwdConst.STATUS_IN_QUEUE;

            ret = this.status;

            return ret;
        }

    }
}
