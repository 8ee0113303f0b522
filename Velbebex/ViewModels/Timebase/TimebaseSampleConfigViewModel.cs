/*
 * Gathers the sampling settings. It builds and owns the streaming-transition, spectrum-bins and
 * window-function view models, and exposes the engine's sample count as an engineering number with
 * two commands that step it. Every read goes straight to the engine. The base class re-reads
 * properties and command states on each model change, so the commands' limits follow MaxSamples as
 * it changes.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Timebase.Options;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>
    /// The sampling tab: the number of samples asked for, the streaming transition and the
    /// spectrum's bins.
    /// </summary>
    public class TimebaseSampleConfigViewModel : TimebaseViewModelBase
    {
        public TimebaseSampleConfigViewModel(TimebaseModel model)
            : base(model)
        {
            StreamingTransitionVM = new TimebaseStreamingTransitionViewModel(model);
            SpectrumBinsNumberOptionVM = new SpectrumBinsNumberOptionViewModel(model);
            SpectrumWindowFunctionOptionVM = new SpectrumWindowFunctionOptionViewModel(model);
            // Next is enabled while Samples is under MaxSamples. Previous is enabled while Samples
            // is above 1, the same floor that Step keeps.
            NextSamples = new ActionCommand(() => Model.Engine.Samples = Step(Model.Engine.Samples, 1), () => Model.Engine.Samples < Model.Engine.MaxSamples);
            PreviousSamples = new ActionCommand(() => Model.Engine.Samples = Step(Model.Engine.Samples, -1), () => Model.Engine.Samples > 1);
        }

        /// <summary>
        /// The samples asked for; typing a value takes it within the device's limits.
        /// </summary>
        public EngineeringNumber Samples
        {
            get => TimebaseModel.Number(Model.Engine.Samples);
            // The cast truncates toward zero, so 2.9 becomes 2. A null value becomes 1, the lower
            // end of SamplesRange.
            set => Model.Engine.Samples = (int)(value?.Value ?? 1);
        }

        /// <summary>
        /// Built afresh on every read from the current MaxSamples, so the upper bound the view
        /// checks follows the device.
        /// </summary>
        public Range<EngineeringNumber> SamplesRange => new Range<EngineeringNumber>(TimebaseModel.Number(1), TimebaseModel.Number(Model.Engine.MaxSamples));

        public ICommand NextSamples { get; }

        public ICommand PreviousSamples { get; }

        public TimebaseStreamingTransitionViewModel StreamingTransitionVM { get; }

        public SpectrumBinsNumberOptionViewModel SpectrumBinsNumberOptionVM { get; }

        public SpectrumWindowFunctionOptionViewModel SpectrumWindowFunctionOptionVM { get; }

        /// <summary>
        /// Asks OneTwoFiveSteps.Step for the next count in the given direction (+1 up, -1 down). It
        /// floors the result at 1, so stepping down can never yield 0 or a negative count.
        /// </summary>
        private static int Step(int samples, int direction)
        {
            return (int)Math.Max(1, OneTwoFiveSteps.Step(samples, 1, direction));
        }

        /// <summary>
        /// This view model built the three children in its constructor, so it disposes them before
        /// its base removes its own Changed handler.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StreamingTransitionVM.Dispose();
                SpectrumBinsNumberOptionVM.Dispose();
                SpectrumWindowFunctionOptionVM.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
