using System;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>
    /// A view model of one trigger setting: it tells every change of the settings to the view, so
    /// values and availability follow what the other settings make of them.
    /// </summary>
    public abstract class TriggerPropertyViewModelBase : ViewModelBase
    {
        protected TriggerPropertyViewModelBase(TriggerModel model)
        {
            Model = model;
            Model.Changed += OnModelChanged;
        }

        protected TriggerModel Model { get; }

        /// <summary>
        /// Whether the setting applies: only while the trigger is on.
        /// </summary>
        public virtual bool IsAvailable => Model.IsOn;

        protected virtual void OnModelChanged(string setting)
        {
            Invalidate();
            this.RaiseCommandsCanExecuteChanged();
        }

        /// <summary>
        /// The unit the setting's value is shown in.
        /// </summary>
        protected virtual EngineeringUnit Unit => EngineeringUnit.Empty;

        protected EngineeringNumber Number(double value)
        {
            return new EngineeringNumber(value, Unit);
        }

        protected Range<EngineeringNumber> Limits(double min, double max)
        {
            return new Range<EngineeringNumber>(Number(min), Number(max));
        }

        protected static double Clamp(EngineeringNumber value, Range<EngineeringNumber> range)
        {
            return Math.Max(range.Min.Value, Math.Min(range.Max.Value, value?.Value ?? range.Min.Value));
        }

        /// <summary>
        /// The next value up or down in steps of the given size, within the range.
        /// </summary>
        protected static double Step(double value, double step, Range<EngineeringNumber> range, int direction)
        {
            var next = Math.Round(value / step + direction) * step;
            return Math.Max(range.Min.Value, Math.Min(range.Max.Value, next));
        }

        /// <summary>
        /// The next value up or down in 1, 2, 5 steps, within the range.
        /// </summary>
        protected static double Step125(double value, double smallest, Range<EngineeringNumber> range, int direction)
        {
            return Math.Max(range.Min.Value, Math.Min(range.Max.Value, OneTwoFiveSteps.Step(value, smallest, direction)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Model.Changed -= OnModelChanged;
            base.Dispose(disposing);
        }
    }
}
