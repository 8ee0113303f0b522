/*
 * Turns the view's sort and double-click notifications into observables. Each Notify call pushes
 * one value to every current subscriber of the matching stream.
 */
using System;
using System.Reactive.Subjects;
using Velbebex.Common.Types.DataPresentation;

namespace Velbebex.Interfaces.Table
{
    public class TableRequestsSender : ITableRequestsSender
    {
        private readonly Subject<(SortDirection Direction, int Column)> sortingChanged = new Subject<(SortDirection Direction, int Column)>();
        private readonly Subject<ITableRow> rowDoubleClicked = new Subject<ITableRow>();

        /// <summary>
        /// Subscribers get only the notifications made after they subscribe; nothing earlier is
        /// replayed.
        /// </summary>
        public IObservable<(SortDirection Direction, int Column)> SortingChanged => sortingChanged;

        public IObservable<ITableRow> RowDoubleClicked => rowDoubleClicked;

        public void NotifySortingChanged(SortDirection direction, int column) => sortingChanged.OnNext((direction, column));

        public void NotifyRowDoubleClicked(ITableRow row) => rowDoubleClicked.OnNext(row);
    }
}
