namespace FixPwd
{
    /// <summary>
    /// Shared codes: user types stored on each loaded entry, with UTYPE_ALL used only as a filter
    /// choice, and the status codes ChangeInfo sets.
    /// </summary>
    public static class PwdConst
    {
        public const int UTYPE_ALL          = -1;
        public const int UTYPE_ANONYMOUSE   = 0;
        public const int UTYPE_FTPUSER      = 1;
        public const int UTYPE_WINUSER      = 2;

        // status
        public const int STATUS_OK          = 0;
        public const int STATUS_ERROR       = 1;
        public const int STATUS_NOT_FOUND   = 2;
        public const int STATUS_IN_QUEUE    = 3;
    }
}
