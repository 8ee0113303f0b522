/*
 * Holds a peak span that is rounded to a whole number and clamped to the range 1 to 100, starting
 * at 5, with commands that step it by one.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls
{
    /// <summary>
    /// How many bins either side of a peak count as the peak: a whole number within the range.
    /// </summary>
    public class SpectrumPeakSpanViewModel : ViewModelBase
    {
        private EngineeringNumber peakSpan = new EngineeringNumber(5, EngineeringUnit.Empty);

        public SpectrumPeakSpanViewModel()
        {
            // Steps from the field and assigns through the setter, so the result is rounded and
            // clamped again.
            Increase = new ActionCommand(() => PeakSpan = Range.Step(peakSpan, 1));
            Decrease = new ActionCommand(() => PeakSpan = Range.Step(peakSpan, -1));
        }

        public Range<EngineeringNumber> Range { get; } =
            new Range<EngineeringNumber>(new EngineeringNumber(1, EngineeringUnit.Empty), new EngineeringNumber(100, EngineeringUnit.Empty));

        public EngineeringNumber PeakSpan
        {
            get => peakSpan;
            // Math.Round rounds halves to even, so 7.6 gives 8 and 2.5 gives 2 before clamping;
            // only the number of the incoming value is used.
            set => SetProperty(ref peakSpan, Range.Clamp(System.Math.Round(value.Value)));
        }

        public ICommand Increase { get; }

        public ICommand Decrease { get; }
    }
}
