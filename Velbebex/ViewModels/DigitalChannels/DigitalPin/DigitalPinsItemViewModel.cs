using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.DigitalChannels.DigitalPin
{
    /// <summary>
    /// One cell of the pins table, holding the pin's on/off button.
    /// </summary>
    public class DigitalPinsItemViewModel : ViewModelBase
    {
        public DigitalPinsItemViewModel(DigitalPinEnabledViewModel digitalPinEnabled)
        {
            DigitalPinEnabled = digitalPinEnabled;
        }

        public DigitalPinEnabledViewModel DigitalPinEnabled { get; }
    }
}
