namespace FixPwd
{
    /// <summary>
    /// Defaults describe an anonymous user with empty credentials; load_file sets every field from
    /// a line of three fields.
    /// </summary>
    public class PwdItem
    {
        // type user:
        // 0 - anonymous user
        // 1 - ftp user
        // 2 - windows user
        public int TypeUser = PwdConst.UTYPE_ANONYMOUSE;
        public string TypeTxtUser = ""; 

        // username
        public string Username = "";
        
        // password
        public string Password = "";

        public PwdItem()
        {
            TypeTxtUser = "Anonymouse";
            TypeUser = PwdConst.UTYPE_ANONYMOUSE;
            Username = string.Empty;
            Password = string.Empty;
        }
    }

    /// <summary>
    /// load_file fills only the inherited fields; these keep their empty and queued defaults.
    /// </summary>
    public class PwdItemInfo : PwdItem
    {
        // site data
        public string SiteName = "";
        public string SiteID = "";
        public string FtpPath = "";

        // status process change
        public int Status = PwdConst.STATUS_IN_QUEUE;
        public string Message = "";

        public PwdItemInfo()
        {
            SiteName = string.Empty;
            SiteID = string.Empty;
            FtpPath = string.Empty;

            Status = PwdConst.STATUS_IN_QUEUE;
            Message = string.Empty;
        }
    }

    /// <summary>
    /// One IIS web site; SitePath is filled only by the IIS 6 reader.
    /// </summary>
    public class IIsSite
    {
        public string SiteName = "";
        public string SitePath = "";
        public string SiteID = "";
        public string AnonymouseUser = "";
    }


}
