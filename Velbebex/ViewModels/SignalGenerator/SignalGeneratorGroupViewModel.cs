using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.SignalGenerator
{
    /// <summary>
    /// The signal generator's entry in the properties sheet: shown when the device has a
    /// generator, and opening the generator's options panel.
    /// </summary>
    public class SignalGeneratorGroupViewModel : ViewModelBase
    {
        private readonly Velbebex.GarraRio.SignalGenerator generator;

        public SignalGeneratorGroupViewModel(Velbebex.GarraRio.SignalGenerator generator, Action<ViewModelBase> showOption)
        {
            this.generator = generator;
            OptionsPanel = new SignalGeneratorOptionsPanelViewModel(generator);
            ShowPanel = new ActionCommand(() => showOption(OptionsPanel));
        }

        public bool SignalGeneratorAvailable => generator.IsPresent;

        public SignalGeneratorOptionsPanelViewModel OptionsPanel { get; }

        public ICommand ShowPanel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                OptionsPanel.Dispose();
            base.Dispose(disposing);
        }
    }
}
