/*
 * Holds two SingleRulerMeasurementViewModel pairs, time first and signal second, each with four
 * significant figures and kept within the range passed in. A FrequencyRulerMeasurementViewModel is
 * fed by the time pair. Subscriptions to each pair's IsActive changes, together with the
 * RulersShown setter, keep IsAnyActive's change notice current, and ResetRulers clears both pairs.
 * Disposing ends those subscriptions, then the frequency view model, then the pairs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// The rulers of a graph: a time pair and a signal pair, the frequency of the time pair, and
    /// whether rulers are shown at all. The rulers tool shows while rulers are shown and one is
    /// placed; closing it removes every ruler.
    /// </summary>
    public class RulersMeasurementViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds one subscription per ruler pair; they are ended together in Dispose.
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();
        private bool rulersShown = true;

        public RulersMeasurementViewModel(Range<EngineeringNumber> timeRange, Range<EngineeringNumber> signalRange)
        {
            var timeRuler = new SingleRulerMeasurementViewModel(Color.FromArgb(255, 255, 255, 255), timeRange, 4);
            var signalRuler = new SingleRulerMeasurementViewModel(Color.FromArgb(255, 255, 255, 0), signalRange, 4);
            // TimeRuler and SignalRuler read indexes 0 and 1, so this order must stay.
            RulerList = new ObservableCollection<SingleRulerMeasurementViewModel> { timeRuler, signalRuler };
            FrequencyRulerViewModel = new FrequencyRulerMeasurementViewModel(timeRuler);
            ResetRulers = new ActionCommand(() =>
            {
                foreach (var ruler in RulerList)
                    ruler.Reset();
            });
            // Each pair announces IsActive after any placement change, and IsAnyActive depends on
            // it, so IsAnyActive is announced again then.
            foreach (var ruler in RulerList)
                subscriptions.Add(ruler.WhenPropertyChanged
                    .Where(p => p == nameof(SingleRulerMeasurementViewModel.IsActive))
                    .Subscribe(_ => RaisePropertyChanged(nameof(IsAnyActive))));
        }

        public ObservableCollection<SingleRulerMeasurementViewModel> RulerList { get; }

        public SingleRulerMeasurementViewModel TimeRuler => RulerList[0];

        public SingleRulerMeasurementViewModel SignalRuler => RulerList[1];

        public FrequencyRulerMeasurementViewModel FrequencyRulerViewModel { get; }

        public ICommand ResetRulers { get; }

        public bool RulersShown
        {
            get => rulersShown;
            set
            {
                // IsAnyActive is raised only when the flag really changes. Hiding the rulers makes
                // it false even while rulers are placed.
                if (SetProperty(ref rulersShown, value))
                    RaisePropertyChanged(nameof(IsAnyActive));
            }
        }

        public bool IsAnyActive => rulersShown && RulerList.Any(r => r.IsActive);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscriptions.Dispose();
                FrequencyRulerViewModel.Dispose();
                foreach (var ruler in RulerList)
                    ruler.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
