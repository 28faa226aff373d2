using System;
using System.Collections.Generic;

public sealed class Document
{
    private string key;
    public string Title;
    public int Order;
    public string Author;
    public int Index;
    public List<HostPortEntry> Pages;
    public string Description;
    public FilterOptions Metadata;
    public string Token;
    public bool IsEnabled;
    public bool IsHidden;
    public List<ComponentInfo> Sections;
    public string Label = string.Empty;

    public Document()
    {
        this.Title = this.key = this.Author = this.Description = string.Empty;
        this.Order = this.Index = 0;
        this.Pages = new List<HostPortEntry>();
        this.Metadata = new FilterOptions();
        // Every new record gets its own 8-character random token, independent of the key.
        this.Token = AccessHelper.GetRandomString(8);
        this.Sections = new List<ComponentInfo>();
    }

    public string GetKey()
    {
        return this.key;
    }

    /// <summary>
    /// Changing the key always replaces the token, even when the same key is set again.
    /// </summary>
    public void SetKey(string s)
    {
        this.key = s;
        this.Token = AccessHelper.GetRandomString(8);
    }

    // For the plan file: XmlSerializer sets the key through SetKey.
    public string Key
    {
        get { return GetKey(); }
        set { SetKey(value); }
    }
}
