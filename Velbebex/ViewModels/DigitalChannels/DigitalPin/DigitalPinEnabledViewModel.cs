/*
 * Presents one device pin as a toggle. Its name and shown state are read straight from the pin
 * each time, so nothing is cached here.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.DigitalChannels.DigitalPin
{
    /// <summary>
    /// Switches one digital pin on or off on the device.
    /// </summary>
    public class DigitalPinEnabledViewModel : ViewModelBase
    {
        private readonly Velbebex.GarraRio.DigitalPin pin;

        public DigitalPinEnabledViewModel(Velbebex.GarraRio.DigitalPin pin, Action toggled)
        {
            this.pin = pin;
            ToggleDisplayed = new ActionCommand(() =>
            {
                pin.Enabled = !pin.Enabled;
                // Displayed has no field, so it is raised by hand. The callback then lets the port
                // row recount its enabled pins.
                RaisePropertyChanged(nameof(Displayed));
                toggled();
            });
        }

        public string DeviceName => pin.Name;

        public bool Displayed => pin.Enabled;

        public ICommand ToggleDisplayed { get; }
    }
}
