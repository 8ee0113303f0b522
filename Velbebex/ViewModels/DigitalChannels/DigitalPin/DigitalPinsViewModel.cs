using System;
using System.Linq;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.DigitalChannels.DigitalPin
{
    /// <summary>
    /// The pins of a digital port, each switched on and off from its own button.
    /// </summary>
    public class DigitalPinsViewModel : ViewModelBase
    {
        public DigitalPinsViewModel(DigitalPort port, Action pinToggled)
        {
            DigitalPins = new SynchronizedCollection<DigitalPinsItemViewModel>(
                port.Pins.Select(pin => new DigitalPinsItemViewModel(new DigitalPinEnabledViewModel(pin, pinToggled))));
        }

        public ISynchronizedCollection<DigitalPinsItemViewModel> DigitalPins { get; }
    }
}
