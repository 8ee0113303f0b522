/*
 * Wraps one table column as a toggle item. Name and Enabled read through to the column,
 * ToggleEnabled flips the column's own Enabled, and a subscription to the column's property
 * changes re-announces Enabled so the toggle follows changes made by any path.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields
{
    /// <summary>
    /// One field of the table as a toggle: toggling it shows or hides its column.
    /// </summary>
    public class SerialDecodingFieldItemViewModel : ViewModelBase
    {
        private readonly SerialDecodingTableColumnViewModel column;
        private readonly IDisposable columnChanges;

        public SerialDecodingFieldItemViewModel(SerialDecodingTableColumnViewModel column)
        {
            this.column = column;
            ToggleEnabled = new ActionCommand(() => column.Enabled = !column.Enabled);
            // Only Enabled is forwarded, so a change of the column's Name raises nothing here.
            columnChanges = column.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(SerialDecodingTableColumnViewModel.Enabled))
                    RaisePropertyChanged(nameof(Enabled));
            });
        }

        public string Name => column.Name;

        public bool Enabled => column.Enabled;

        public ICommand ToggleEnabled { get; }

        /// <summary>
        /// Ends the subscription to the column, which this item opened and owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                columnChanges.Dispose();
            base.Dispose(disposing);
        }
    }
}
