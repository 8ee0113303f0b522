/*
 * Moves the table's font size one step along the font options. Each command's availability comes
 * from where the table's current size sits in that list. Availability is announced again whenever
 * the table reports a new TableFontSize, including one set somewhere else.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls
{
    /// <summary>
    /// Steps the table's font size up or down through the sizes the table offers.
    /// </summary>
    public class SerialDecodingTableFontSizeViewModel : ViewModelBase
    {
        /// <summary>
        /// Enum.GetValues returns the options sorted by value, so Sizes runs from the lowest value
        /// to the highest.
        /// </summary>
        private static readonly AvailableFontOptions[] Sizes = Enum.GetValues(typeof(AvailableFontOptions)).Cast<AvailableFontOptions>().ToArray();
        private readonly SerialDecodingTableViewModel table;
        private readonly IDisposable sizeChanges;

        public SerialDecodingTableFontSizeViewModel(SerialDecodingTableViewModel table)
        {
            this.table = table;
            FontUp = new ActionCommand(() => Step(1), () => Index < Sizes.Length - 1);
            FontDown = new ActionCommand(() => Step(-1), () => Index > 0);
            sizeChanges = table.WhenPropertyChanged.Subscribe(name =>
            {
                if (name != nameof(SerialDecodingTableViewModel.TableFontSize))
                    return;
                ((ActionCommand)FontUp).RaiseCanExecuteChanged();
                ((ActionCommand)FontDown).RaiseCanExecuteChanged();
            });
        }

        public ICommand FontUp { get; }

        public ICommand FontDown { get; }

        /// <summary>
        /// This is -1 when the current size is not in Sizes; then FontDown is off and FontUp steps
        /// to Sizes[0].
        /// </summary>
        private int Index => Array.IndexOf(Sizes, table.TableFontSize);

        /// <summary>
        /// Relies on the commands' CanExecute to keep Index + by inside Sizes.
        /// </summary>
        private void Step(int by)
        {
            table.TableFontSize = Sizes[Index + by];
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                sizeChanges.Dispose();
            base.Dispose(disposing);
        }
    }
}
