using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel
{
    /// <summary>
    /// The triggers tab of the signal generator. No view is registered for any of its sections,
    /// so each is left null and the tab shows none.
    /// </summary>
    public class SignalGeneratorTriggersTabViewModel : ViewModelBase
    {
        public ViewModelBase SignalGeneratorExtTriggerNoneViewModel => null;

        public ViewModelBase SignalGeneratorExtTriggerEnumViewModel => null;

        public ViewModelBase SignalGeneratorExtTriggerAdvancedViewModel => null;

        public ViewModelBase SignalGeneratorExtTriggerThresholdAdvancedViewModel => null;
    }
}
