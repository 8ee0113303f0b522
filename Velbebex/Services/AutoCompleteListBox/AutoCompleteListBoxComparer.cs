using System;
using System.Collections.Generic;

namespace Velbebex.Services.AutoCompleteListBox
{
    /// <summary>
    /// Orders entries for the text typed so far: names that start with it come first, then the
    /// rest, each part by name, ignoring case.
    /// </summary>
    public class AutoCompleteListBoxComparer : IComparer<AutoCompleteListBoxListItem>
    {
        public string Filter { get; set; }

        public int Compare(AutoCompleteListBoxListItem x, AutoCompleteListBoxListItem y)
        {
            if (!string.IsNullOrEmpty(Filter))
            {
                var xStarts = x.Name.StartsWith(Filter, StringComparison.CurrentCultureIgnoreCase);
                var yStarts = y.Name.StartsWith(Filter, StringComparison.CurrentCultureIgnoreCase);
                if (xStarts != yStarts)
                    return xStarts ? -1 : 1;
            }
            return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
