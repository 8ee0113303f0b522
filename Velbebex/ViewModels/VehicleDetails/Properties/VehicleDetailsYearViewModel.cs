/*
 * Holds a model year as a whole number from 1900 to next year, starting at the upper bound. Typed
 * values are clamped and rounded, and a null entry keeps the current year.
 */
using System;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.VehicleDetails.Properties
{
    /// <summary>
    /// The vehicle's model year, a whole year up to next year's.
    /// </summary>
    public class VehicleDetailsYearViewModel : ViewModelBase
    {
        private EngineeringNumber _year;

        public VehicleDetailsYearViewModel()
        {
            // The upper bound is read from the clock once, at construction, and does not move
            // while the view model lives.
            Range = new Range<EngineeringNumber>(Number(1900), Number(DateTime.Now.Year + 1));
            _year = Range.Max;
        }

        public Range<EngineeringNumber> Range { get; }

        public EngineeringNumber Year
        {
            get => _year;
            set => SetProperty(ref _year, Number(Math.Round(Math.Max(Range.Min.Value, Math.Min(Range.Max.Value, value?.Value ?? _year.Value)))));
        }

        private static EngineeringNumber Number(double value) => new EngineeringNumber(value, EngineeringUnit.Empty);
    }
}
