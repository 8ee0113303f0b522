/*
 * Builds the signal generator's three tab view models, of which only the basic tab is given the
 * generator, and disposes all three with the panel. The tab choice comes from the base class.
 */
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The signal generator's options panel: its basic, sweep and triggers tabs, and the heading
    /// of the tab last chosen.
    /// </summary>
    public class SignalGeneratorOptionsPanelViewModel : TabbedOptionsPanelViewModelBase
    {
        /// <summary>
        /// The base constructor has already set up TabSelected. SelectedTab stays null until the
        /// first tab is chosen.
        /// </summary>
        public SignalGeneratorOptionsPanelViewModel(Velbebex.GarraRio.SignalGenerator generator)
        {
            SignalGeneratorBasicTabViewModel = new SignalGeneratorBasicTabViewModel(generator);
            SignalGeneratorSweepTabViewModel = new SignalGeneratorSweepTabViewModel();
            SignalGeneratorTriggersTabViewModel = new SignalGeneratorTriggersTabViewModel();
        }

        public SignalGeneratorBasicTabViewModel SignalGeneratorBasicTabViewModel { get; }

        public SignalGeneratorSweepTabViewModel SignalGeneratorSweepTabViewModel { get; }

        public SignalGeneratorTriggersTabViewModel SignalGeneratorTriggersTabViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The generator itself is not disposed here; only the tabs this constructor made
                // are.
                SignalGeneratorBasicTabViewModel.Dispose();
                SignalGeneratorSweepTabViewModel.Dispose();
                SignalGeneratorTriggersTabViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
