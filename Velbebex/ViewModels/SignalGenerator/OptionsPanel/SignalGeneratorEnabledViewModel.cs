/*
 * Turns the given signal generator on and off through two commands and shows its state as IsOn and
 * IsOff.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel
{
    /// <summary>
    /// Switches the signal generator on and off.
    /// </summary>
    public class SignalGeneratorEnabledViewModel : ViewModelBase
    {
        private readonly Velbebex.GarraRio.SignalGenerator generator;

        public SignalGeneratorEnabledViewModel(Velbebex.GarraRio.SignalGenerator generator)
        {
            this.generator = generator;
            On = new ActionCommand(() => SetEnabled(true));
            Off = new ActionCommand(() => SetEnabled(false));
        }

        /// <summary>
        /// Both flags read the generator on each access rather than keeping a copy. This view model
        /// raises their notifications only from SetEnabled.
        /// </summary>
        public bool IsOn => generator.Enabled;

        public bool IsOff => !generator.Enabled;

        public ICommand On { get; }

        public ICommand Off { get; }

        private void SetEnabled(bool enabled)
        {
            // A request for the state the generator already has writes nothing and raises nothing.
            if (generator.Enabled == enabled)
                return;
            generator.Enabled = enabled;
            RaisePropertyChanged(nameof(IsOn));
            RaisePropertyChanged(nameof(IsOff));
        }
    }
}
