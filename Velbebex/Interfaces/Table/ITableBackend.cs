using System;
using System.Collections.Generic;
using Velbebex.Interfaces.Reactive.Options;

namespace Velbebex.Interfaces.Table
{
    /// <summary>
    /// The view side of a table: it shows the columns and rows it is given.
    /// </summary>
    public interface ITableBackend
    {
        Guid Id { get; }

        ITableRequestsSender RequestsSender { get; }

        IValueOption<bool> CanNavigateSearchResults { get; }

        void NavigateSearchResult(bool backwards);

        void UpdateColumns(IEnumerable<ITableColumn> columnsCollection);

        void UpdateRows(ITableRow[] rowsCollection, int[] searchResults);

        void SelectAndScrollToItem(ITableRow row);
    }
}
