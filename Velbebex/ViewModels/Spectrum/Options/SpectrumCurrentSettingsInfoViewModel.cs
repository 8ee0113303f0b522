using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// What the spectrum settings come to: the width of a bin, the time one spectrum takes to
    /// collect (one over the bin width), and the time gate. A collection time longer than the
    /// time gate needs a warning.
    /// </summary>
    public class SpectrumCurrentSettingsInfoViewModel : ViewModelBase
    {
        private EngineeringNumber binWidth = new EngineeringNumber(0, EngineeringUnit.Empty);
        private EngineeringNumber collectionTime = new EngineeringNumber(0, EngineeringUnit.Empty);
        private EngineeringNumber timeGate = new EngineeringNumber(0, EngineeringUnit.Empty);
        private bool isTimeGateVisible;

        public EngineeringNumber BinWidth
        {
            get => binWidth;
            private set => SetProperty(ref binWidth, value);
        }

        public EngineeringNumber CollectionTime
        {
            get => collectionTime;
            private set => SetProperty(ref collectionTime, value);
        }

        public EngineeringNumber TimeGate
        {
            get => timeGate;
            private set => SetProperty(ref timeGate, value);
        }

        public bool IsTimeGateVisible
        {
            get => isTimeGateVisible;
            private set => SetProperty(ref isTimeGateVisible, value);
        }

        public bool IsCollectionTimeWarningRequired => isTimeGateVisible && collectionTime.Value > timeGate.Value;

        /// <summary>
        /// Told the spectrum's frequency span, its number of bins and the captured time (zero when
        /// there is no capture to gate).
        /// </summary>
        public void Update(double span, int bins, double captureTime)
        {
            var width = bins > 0 ? span / bins : 0;
            BinWidth = new EngineeringNumber(width, EngineeringUnit.Empty);
            CollectionTime = new EngineeringNumber(width > 0 ? 1 / width : 0, EngineeringUnit.Empty);
            TimeGate = new EngineeringNumber(captureTime, EngineeringUnit.Empty);
            IsTimeGateVisible = captureTime > 0;
            RaisePropertyChanged(nameof(IsCollectionTimeWarningRequired));
        }
    }
}
