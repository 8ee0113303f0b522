using System;
using Velbebex.GarraRio;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Instruments
{
    /// <summary>
    /// One instrument the device can run; Select makes it the one running.
    /// </summary>
    public class InstrumentsSelectionItemViewModel : SynchronizedChoiceItemViewModelBase
    {
        private readonly Action<Instrument> _select;

        public InstrumentsSelectionItemViewModel(Instrument instrument, Action<Instrument> select) : base(instrument.ToString())
        {
            Instrument = instrument;
            _select = select;
        }

        public Instrument Instrument { get; }

        protected override void OnSelect()
        {
            _select(Instrument);
        }
    }
}
