using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel
{
    /// <summary>
    /// The basic tab of the signal generator. Of its sections only the on/off switch has a view;
    /// the others are left null, so the tab shows no gap for them.
    /// </summary>
    public class SignalGeneratorBasicTabViewModel : ViewModelBase
    {
        public SignalGeneratorBasicTabViewModel(Velbebex.GarraRio.SignalGenerator generator)
        {
            SignalGeneratorEnabledViewModel = new SignalGeneratorEnabledViewModel(generator);
        }

        public SignalGeneratorEnabledViewModel SignalGeneratorEnabledViewModel { get; }

        public ViewModelBase SignalGeneratorEnumsViewModel => null;

        public ViewModelBase SignalGeneratorFrequencyViewModel => null;

        public ViewModelBase SignalGeneratorAmplitudeViewModel => null;

        public ViewModelBase SignalGeneratorDcOffsetViewModel => null;

        public ViewModelBase SignalGeneratorFrequencyUnitEnumViewModel => null;

        public ViewModelBase SignalGeneratorStopEnumViewModel => null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                SignalGeneratorEnabledViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
