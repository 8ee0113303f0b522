/*
 * Keeps the start and stop of the shown part of the spectrum as numbers from 0 to 100. Each is
 * clamped into a range that depends on the other, so the start stays at least one step below the
 * stop. Four commands move either end by one step while the option is enabled.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// The shown part of the spectrum, as a start and a stop in percent of the full span. The
    /// start stays at least one step below the stop.
    /// </summary>
    public class SpectrumDisplayZoomOptionViewModel : SpectrumOptionViewModelBase
    {
        /// <summary>
        /// Full is the whole span in percent. StepSize is both the command step and the smallest
        /// gap allowed between start and stop.
        /// </summary>
        private const double Full = 100;
        private const double StepSize = 1;

        private EngineeringNumber startZoom = Percent(0);
        private EngineeringNumber stopZoom = Percent(Full);

        public SpectrumDisplayZoomOptionViewModel()
        {
            // Each command computes the new value from the field and sends it through the property
            // setter, where it is clamped. At an edge, a step yields the same value and nothing is
            // raised.
            IncreaseStartZoom = new ActionCommand(() => StartZoom = Percent(startZoom.Value + StepSize), () => IsEnabled);
            DecreaseStartZoom = new ActionCommand(() => StartZoom = Percent(startZoom.Value - StepSize), () => IsEnabled);
            IncreaseStopZoom = new ActionCommand(() => StopZoom = Percent(stopZoom.Value + StepSize), () => IsEnabled);
            DecreaseStopZoom = new ActionCommand(() => StopZoom = Percent(stopZoom.Value - StepSize), () => IsEnabled);
        }

        /// <summary>
        /// Built anew on each read from the other end's current value; with the stop at 60, the
        /// start may go from 0 to 59.
        /// </summary>
        public Range<EngineeringNumber> StartZoomRange => new Range<EngineeringNumber>(Percent(0), Percent(stopZoom.Value - StepSize));

        public Range<EngineeringNumber> StopZoomRange => new Range<EngineeringNumber>(Percent(startZoom.Value + StepSize), Percent(Full));

        public EngineeringNumber StartZoom
        {
            get => startZoom;
            set
            {
                // Clamping against the stop keeps the gap: with the stop at 60, setting the start
                // to 75 stores 59. After a change, the stop's range, which begins one step above
                // the start, is raised again.
                if (SetProperty(ref startZoom, StartZoomRange.Clamp(value.Value)))
                    RaisePropertyChanged(nameof(StopZoomRange));
            }
        }

        public EngineeringNumber StopZoom
        {
            get => stopZoom;
            set
            {
                // The stop works the same way: with the start at 40, setting the stop to 30 stores
                // 41, and the start's range is raised again.
                if (SetProperty(ref stopZoom, StopZoomRange.Clamp(value.Value)))
                    RaisePropertyChanged(nameof(StartZoomRange));
            }
        }

        public ICommand IncreaseStartZoom { get; }

        public ICommand DecreaseStartZoom { get; }

        public ICommand IncreaseStopZoom { get; }

        public ICommand DecreaseStopZoom { get; }

        /// <summary>
        /// Wraps a raw percent number with no engineering unit.
        /// </summary>
        private static EngineeringNumber Percent(double value) => new EngineeringNumber(value, EngineeringUnit.Empty);
    }
}
