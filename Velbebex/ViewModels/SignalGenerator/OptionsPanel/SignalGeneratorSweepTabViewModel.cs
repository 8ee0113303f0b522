using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel
{
    /// <summary>
    /// The sweep tab of the signal generator. No view is registered for any of its sections, so
    /// each is left null and the tab shows none.
    /// </summary>
    public class SignalGeneratorSweepTabViewModel : ViewModelBase
    {
        public ViewModelBase SignalGeneratorSweepEnumViewModel => null;

        public ViewModelBase SignalGeneratorSweepTypeEnumViewModel => null;

        public ViewModelBase SignalGeneratorWhiteNoiseViewModel => null;

        public ViewModelBase SignalGeneratorWhiteNoiseAdvancedViewModel => null;

        public ViewModelBase SignalGeneratorSweepCyclesViewModel => null;

        public ViewModelBase SignalGeneratorDwellTimeViewModel => null;

        public ViewModelBase SignalGeneratorStartFreqAdvancedViewModel => null;

        public ViewModelBase SignalGeneratorStopFreqAdvancedViewModel => null;
    }
}
