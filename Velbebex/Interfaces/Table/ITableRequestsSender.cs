using System;
using Velbebex.Common.Types.DataPresentation;

namespace Velbebex.Interfaces.Table
{
    /// <summary>
    /// Passes the user's requests on a table view to whoever fills the table.
    /// </summary>
    public interface ITableRequestsSender
    {
        IObservable<(SortDirection Direction, int Column)> SortingChanged { get; }

        IObservable<ITableRow> RowDoubleClicked { get; }

        void NotifySortingChanged(SortDirection direction, int column);

        void NotifyRowDoubleClicked(ITableRow row);
    }
}
