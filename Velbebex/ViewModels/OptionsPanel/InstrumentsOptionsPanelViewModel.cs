/*
 * Lists each instrument the device offers as a selectable item and marks the items equal to the
 * device's current instrument. Choosing an item sets the device's current instrument and re-marks
 * the list.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Instruments;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The Instruments options: the instruments the device runs, the running one selected.
    /// </summary>
    public class InstrumentsOptionsPanelViewModel : ViewModelBase
    {
        private readonly StandInInstruments _device;

        public InstrumentsOptionsPanelViewModel(StandInInstruments device)
        {
            _device = device;
            foreach (var instrument in device.Available)
                Instruments.Add(new InstrumentsSelectionItemViewModel(instrument, Choose));
            // Marks the initial selection. If Current equals none of the available instruments, no
            // item is marked.
            Refresh();
        }

        public ObservableCollection<InstrumentsSelectionItemViewModel> Instruments { get; } = new ObservableCollection<InstrumentsSelectionItemViewModel>();

        private void Choose(Instrument instrument)
        {
            _device.Current = instrument;
            Refresh();
        }

        /// <summary>
        /// Runs only at construction and after Choose, so a change to Current made elsewhere shows
        /// here only after the next choice in this panel.
        /// </summary>
        private void Refresh()
        {
            foreach (var item in Instruments)
                item.IsSelected = item.Instrument == _device.Current;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in Instruments)
                    item.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
