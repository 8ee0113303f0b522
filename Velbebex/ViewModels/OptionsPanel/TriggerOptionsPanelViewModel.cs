/*
 * Builds one child view model for each trigger setting, all sharing the same TriggerModel, and
 * exposes visibility flags that are read from the model's IsOn, IsPulseSource, HasThreshold2,
 * HasCondition, HasPulseTimes and HasPulseTime2 on every access. The panel subscribes to the
 * model's Changed event and calls Invalidate for every change, whatever setting it names, so all
 * the flags are re-read together. Dispose unsubscribes and then disposes all thirteen children.
 * Until then, the subscription lets the model hold a reference to this panel.
 */
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Triggers;
using Velbebex.ViewModels.Triggers.Properties;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The trigger panel: a view model for each trigger setting, and which of them the current
    /// mode and type show.
    /// </summary>
    public class TriggerOptionsPanelViewModel : ViewModelBase
    {
        private readonly TriggerModel model;

        public TriggerOptionsPanelViewModel(TriggerModel model)
        {
            this.model = model;
            TriggerModeVM = new TriggerModeViewModel(model);
            TriggerAnalogSourceVM = new TriggerAnalogSourceViewModel(model);
            TriggerPulseSourceVM = new TriggerPulseSourceViewModel(model);
            TriggerPreTriggerVM = new TriggerPreTriggerViewModel(model);
            TriggerTimeDelayVM = new TriggerTimeDelayViewModel(model);
            TriggerTypeVM = new TriggerTypeOptionViewModel(model);
            TriggerThreshold1VM = new TriggerThreshold1ViewModel(model);
            TriggerThreshold2VM = new TriggerThreshold2ViewModel(model);
            TriggerHysteresisVM = new TriggerHysteresisViewModel(model);
            TriggerDirectionVM = new TriggerDirectionViewModel(model);
            TriggerConditionVM = new TriggerConditionViewModel(model);
            TriggerPulseTime1VM = new TriggerPulseTime1ViewModel(model);
            TriggerPulseTime2VM = new TriggerPulseTime2ViewModel(model);
            model.Changed += OnModelChanged;
        }

        public TriggerModeViewModel TriggerModeVM { get; }

        public TriggerAnalogSourceViewModel TriggerAnalogSourceVM { get; }

        public TriggerPulseSourceViewModel TriggerPulseSourceVM { get; }

        public TriggerPreTriggerViewModel TriggerPreTriggerVM { get; }

        public TriggerTimeDelayViewModel TriggerTimeDelayVM { get; }

        public TriggerTypeOptionViewModel TriggerTypeVM { get; }

        public TriggerThreshold1ViewModel TriggerThreshold1VM { get; }

        public TriggerThreshold2ViewModel TriggerThreshold2VM { get; }

        public TriggerHysteresisViewModel TriggerHysteresisVM { get; }

        public TriggerDirectionViewModel TriggerDirectionVM { get; }

        public TriggerConditionViewModel TriggerConditionVM { get; }

        public TriggerPulseTime1ViewModel TriggerPulseTime1VM { get; }

        public TriggerPulseTime2ViewModel TriggerPulseTime2VM { get; }

        /// <summary>
        /// While IsOn is true, exactly one of the two source flags is true; while it is false, both
        /// are false. For example, IsOn true with IsPulseSource false shows only the analog source.
        /// </summary>
        public bool AnalogSourceVisible => model.IsOn && !model.IsPulseSource;

        public bool PulseSourceVisible => model.IsOn && model.IsPulseSource;

        public bool ThresholdViewVisible => model.IsOn;

        /// <summary>
        /// Unlike the threshold, hysteresis and direction flags, this flag and the three below read
        /// only the model's Has… properties and do not test IsOn themselves.
        /// </summary>
        public bool Threshold2ViewVisible => model.HasThreshold2;

        public bool HysteresisViewVisible => model.IsOn;

        public bool DirectionVisible => model.IsOn;

        public bool ConditionViewVisible => model.HasCondition;

        public bool PulseTimeVisible => model.HasPulseTimes;

        public bool PulseTime2ViewVisible => model.HasPulseTime2;

        /// <summary>
        /// The setting name is ignored, so any change refreshes every flag.
        /// </summary>
        private void OnModelChanged(string setting)
        {
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                model.Changed -= OnModelChanged;
                // This array must list every child created in the constructor; a child added there
                // but missing here is never disposed.
                foreach (var child in new ViewModelBase[] { TriggerModeVM, TriggerAnalogSourceVM, TriggerPulseSourceVM, TriggerPreTriggerVM, TriggerTimeDelayVM, TriggerTypeVM, TriggerThreshold1VM, TriggerThreshold2VM, TriggerHysteresisVM, TriggerDirectionVM, TriggerConditionVM, TriggerPulseTime1VM, TriggerPulseTime2VM })
                    child.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
