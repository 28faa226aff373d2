using System;
using System.Collections.Generic;

public sealed partial class Timeline
{
    public string Name;
    public int CurrentIndex;
    public int StartOffset;
    public int EndOffset;
    public int Limit;
    public int Offset;
    public List<TimeSpan> Durations;
    public int Level;
    public int Priority;
    public List<ComponentInfo> Items;
    public int Scale = 1;
    public string Category = string.Empty;
    public string Summary = string.Empty;
    public bool IsVisible = true;
    public string Notes = string.Empty;
    public string Caption = string.Empty;

    public Timeline()
    {
        this.Name = string.Empty;
        // Starts at -1 so no item counts as current until an index is assigned.
        this.CurrentIndex = -1;
        this.Durations = new List<TimeSpan>();
        this.Items = new List<ComponentInfo>();
        this.Category = this.Summary = string.Empty;
        this.IsVisible = true;
    }

    /// <summary>
    /// Returns the first item the filter accepts, or null when none does; an empty list always
    /// gives null.
    /// </summary>
    public ComponentInfo FindItem(string name)
    {
        // A fresh filter per call keeps the searched name out of shared state between calls.
        NameFilter filter = new NameFilter();
        filter.TargetName = name;
        return this.Items.Find(new Predicate<ComponentInfo>(filter.Matches));
    }

    private sealed partial class NameFilter
    {
        public string TargetName;

        public NameFilter()
        {
        }

        public bool Matches(ComponentInfo item)
        {
            return item.Title == TargetName;
        }
    }
}
