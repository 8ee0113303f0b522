using System;
using System.Reactive.Linq;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// The frequency of a pair of time rulers, 1/Δ, and the same as revolutions per minute.
    /// </summary>
    public class FrequencyRulerMeasurementViewModel : ViewModelBase
    {
        private readonly SingleRulerMeasurementViewModel timeRuler;
        private readonly IDisposable subscription;

        public FrequencyRulerMeasurementViewModel(SingleRulerMeasurementViewModel timeRuler)
        {
            this.timeRuler = timeRuler;
            subscription = timeRuler.WhenPropertyChanged
                .Where(p => p == nameof(SingleRulerMeasurementViewModel.Diff))
                .Subscribe(_ =>
                {
                    RaisePropertyChanged(nameof(Frequency));
                    RaisePropertyChanged(nameof(RpmValue));
                    RaisePropertyChanged(nameof(AreBothActive));
                });
        }

        public bool AreBothActive => timeRuler.AreBothActive;

        /// <summary>
        /// 1/|Δ|; null while a ruler is missing or both stand at the same time.
        /// </summary>
        public EngineeringNumber Frequency
        {
            get
            {
                var diff = timeRuler.Diff;
                if (diff == null || diff.Value == 0)
                    return null;
                return new EngineeringNumber(1 / Math.Abs(diff.Value), EngineeringUnit.Empty);
            }
        }

        public float? RpmValue => Frequency == null ? (float?)null : (float)(Frequency.Value * 60);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                subscription.Dispose();
            base.Dispose(disposing);
        }
    }
}
