#region Using Directives Area
using Microsoft.Web.Administration;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;



#endregion

public sealed partial class MainForm : System.Windows.Forms.Form
{

    private static int CompareByLength(Document a1, Document a2)
    {

        if (a1.Order < a2.Order)
        {
            return -1;
        }
        else
        {
            return a1.Order > a2.Order ? 1 : 0;
        }
    }

    private static bool ContainsSearchText(AccountInfo sn)
    {

        return (sn.Name.IndexOf("****") != -1) ? true : false;
    }

    private sealed class TextHolderA
    {

        public string Text;

    }

    private sealed class TextHolderB
    {

        public string Value;

    }

    private sealed class ItemNameMatcher
    {

        public string Label;

    }

    private sealed class PathEntryContext
    {

        public MainForm.ItemKeyMatcher Info;

        public string Path;

        public AccountInfo Target;

    }

    private sealed class ItemKeyMatcher
    {

        public string Key;

    }

    private sealed class GroupKeyMatcher
    {

        public string Title;

    }

    private sealed class RoleKeyMatcher
    {

        public string Tag;

    }

    private sealed class CategoryMatcher
    {

        public System.Windows.Forms.TreeNode Node;

        public bool MatchesNodeText(SiteGroup h)
        {
            return h.GroupName.Equals(Node.Text, System.StringComparison.OrdinalIgnoreCase);
        }

    }

    private sealed class NestedNodeMatcher
    {

        public MainForm.CategoryMatcher Parent;

        public System.Windows.Forms.TreeNode Node;

        public bool MatchesItemText(SessionKey j)
        {
            return j.UserName.Equals(Node.Text, System.StringComparison.OrdinalIgnoreCase);
        }

    }

    private sealed class CertificateKeyMatcher
    {

        public string Key;

        public bool MatchesKey(JobConfig e)
        {
            return e.Summary == Key;
        }

    }

    private sealed class IgnoreCaseMatcher
    {

        public string Key;

        public bool MatchesIgnoreCase(StringPair b)
        {
            return b.Left.Equals(Key, System.StringComparison.OrdinalIgnoreCase);
        }

    }

    private sealed class DualCategoryMatcher
    {

        public string Category;

        public bool MatchesFirstCategory(StringPair b)
        {
            return b.Left.Equals(Category, System.StringComparison.OrdinalIgnoreCase);
        }

        public bool MatchesSecondCategory(StringPair b)
        {
            return b.Left.Equals(Category, System.StringComparison.OrdinalIgnoreCase);
        }

    }

    private sealed class ExactKeyMatcher
    {

        public string Key;

        public bool MatchesExactKey(JobConfig e)
        {
            return e.Summary == Key;
        }

    }

    private sealed class AltKeyMatcher
    {

        public string Key;

        public bool MatchesAltKey(JobConfig e)
        {
            return e.Summary == Key;
        }

    }
}

//sorter, show list
public sealed class ListViewItemComparer : System.Collections.IComparer
{
    int columnToSort = 0;
    SortOrder ssOrder = SortOrder.None;

    System.Collections.CaseInsensitiveComparer ObjectCompare;

    /// <summary>
    /// 建構式
    /// </summary>
    public ListViewItemComparer()
    {

        columnToSort = 0;
        ssOrder = SortOrder.None;
        ObjectCompare = new System.Collections.CaseInsensitiveComparer();
    }

    public int Compare(object x, object y)
    {
        int CompareResult;

        ListViewItem listviewX, listviewY;

        // Cast the objects to be compared to ListViewItem objects
        listviewX = (ListViewItem)x;
        listviewY = (ListViewItem)y;

        if ((object.ReferenceEquals(listviewX, null)) || (object.ReferenceEquals(listviewY, null)))
        {
            return 0;
        }

        // Compare the two items
        CompareResult = ObjectCompare.Compare(listviewX.SubItems[columnToSort].Text,
                                              listviewY.SubItems[columnToSort].Text);

        if (ssOrder == SortOrder.Ascending)
            return CompareResult;
        else if (ssOrder == SortOrder.Descending)
            return -CompareResult;
        else
            return 0;
    }


    /// <summary>
    /// 排序位置
    /// </summary>
    /// <param name="subitemid">排序位置 0開始</param>
    public void SetColumn(int subitemid)
    {
        columnToSort = subitemid;
    }

    /// <summary>
    /// 判斷位置
    /// </summary>
    /// <returns>排序位置 0開始</returns>
    public int GetColumn()
    {
        return columnToSort;
    }

    /// <summary>
    /// 設定排序方式
    /// </summary>
    /// <param name="Sortway">排序方式</param>
    public void SetSortOrder(System.Windows.Forms.SortOrder Sortway)
    {
        ssOrder = Sortway;
    }

    /// <summary>
    /// 判定排序方式
    /// </summary>
    /// <returns>排序方式</returns>
    public SortOrder GetSortOrder()
    {
        return ssOrder;
    }

}

public sealed class DailyFileLogger
{
    int LogMode = 0;
    DateTime dtLogDate = DateTime.Now.Date;
    System.IO.StreamWriter swLogOutput;
    String DayLogPath = String.Empty;
    String DayLogFile = String.Empty;
    String strLogFileFullName = String.Empty;
    String OwnerFilePrefix = String.Empty;

    public DailyFileLogger(string logType = "", string LogPath = "")
    {
        dtLogDate = DateTime.Now.Date;
        LogMode = 0;


        OwnerFilePrefix = logType;

        if (LogPath == String.Empty)
            DayLogPath = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\log\\";
        else
            DayLogPath = LogPath;

        BuildOutputFileSetting();

        if (!System.IO.Directory.Exists(DayLogPath))
        {
            System.IO.Directory.CreateDirectory(DayLogPath);
        }

        try
        {
            swLogOutput = new System.IO.StreamWriter(strLogFileFullName, true);
            swLogOutput.AutoFlush = true;
        }
        catch (Exception exLogOutput)
        {
            System.Diagnostics.EventLog.WriteEntry("Network_EMT.LogManager",
                                "Open Log Stream Fail " + exLogOutput.ToString());
        }
    }

    private void BuildOutputFileSetting()
    {
        if (OwnerFilePrefix != String.Empty)
        {
            DayLogFile = OwnerFilePrefix + "_" + System.DateTime.Now.ToString("yyyyMMdd") + ".log";
        }
        else
        {
            DayLogFile = System.DateTime.Now.ToString("yyyyMMdd") + ".log";
        }

        strLogFileFullName = DayLogPath + DayLogFile;
    }

    public String GetFilePath()
    {
        return strLogFileFullName;
    }

    private void CheckChgOutputFile()
    {
        System.DateTime d = System.DateTime.Now;
        if (d.Date > dtLogDate)
        {
            if (LogMode != 1)
            {
                if (swLogOutput != null)
                    swLogOutput.Close();
                swLogOutput = null;        //避免再次Close()

                BuildOutputFileSetting();
                swLogOutput = new StreamWriter(strLogFileFullName, true);
                swLogOutput.AutoFlush = true;
            }
            dtLogDate = System.DateTime.Now.Date;
        }
    }

    public void Log(String s, String e)
    {
        if (s != String.Empty)
        {
            CheckChgOutputFile();
            if (swLogOutput != null)
            {
                swLogOutput.WriteLine(System.DateTime.Now.ToString(e) + ", " + s);
            }
        }
    }
}

[System.Diagnostics.DebuggerNonUserCodeAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal sealed class Resources2
{
    private static System.Resources.ResourceManager resourceMan;

    private static System.Globalization.CultureInfo resourceCulture;

    internal Resources2()
    {
    }

    internal static System.Resources.ResourceManager GetResourceManager()
    {
        if ((object.ReferenceEquals(resourceMan, null)))
        {
            System.Resources.ResourceManager temp = new System.Resources.ResourceManager(StringTable.afe(-1177862747), typeof(Resources2).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }

    internal static System.Globalization.CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(System.Globalization.CultureInfo value)
    {
        resourceCulture = value;
    }

    internal static byte[] GetBytesOne()
    {
        object obj = GetResourceManager().GetObject(StringTable.afe(-1177862777), resourceCulture);
        return ((byte[])(obj));
    }

    internal static byte[] GetBytesTwo()
    {
        object obj = GetResourceManager().GetObject(StringTable.afe(-1177862803), resourceCulture);
        return ((byte[])(obj));
    }

    internal static byte[] GetBytesThree()
    {
        object obj = GetResourceManager().GetObject(StringTable.afe(-1177862829), resourceCulture);
        return ((byte[])(obj));
    }

    internal static byte[] GetBytesFour()
    {
        object obj = GetResourceManager().GetObject(StringTable.afe(-1177862836), resourceCulture);
        return ((byte[])(obj));
    }
}
