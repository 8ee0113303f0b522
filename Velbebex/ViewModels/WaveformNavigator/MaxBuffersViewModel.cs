/*
 * Shows the capture's maximum buffer count as a unitless engineering number, with a range from
 * MinBuffers to BufferLimit, and steps it up or down through OneTwoFiveSteps. The value is kept
 * only in the capture. Whenever the capture raises Changed, MaxBuffers and the commands'
 * can-execute state are raised again.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Capture;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>
    /// How many buffers the capture keeps, within what the engine allows; the arrows step it in
    /// 1, 2, 5 steps.
    /// </summary>
    public class MaxBuffersViewModel : ViewModelBase
    {
        private readonly StandInCapture capture;

        public MaxBuffersViewModel(StandInCapture capture)
        {
            this.capture = capture;
            // Stepping up is allowed only below BufferLimit and stepping down only above
            // MinBuffers. The stepped result is truncated to an int before it is stored.
            NextMaxBuffers = new ActionCommand(() => capture.MaxBuffers = (int)OneTwoFiveSteps.Step(capture.MaxBuffers, capture.MinBuffers, 1), () => capture.MaxBuffers < capture.BufferLimit);
            PreviousMaxBuffers = new ActionCommand(() => capture.MaxBuffers = (int)OneTwoFiveSteps.Step(capture.MaxBuffers, capture.MinBuffers, -1), () => capture.MaxBuffers > capture.MinBuffers);
            capture.Changed += OnCaptureChanged;
        }

        public EngineeringNumber MaxBuffers
        {
            get => Number(capture.MaxBuffers);
            // A null value sets the capture to MinBuffers; fractional values are truncated toward
            // zero.
            set => capture.MaxBuffers = (int)(value?.Value ?? capture.MinBuffers);
        }

        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(Number(capture.MinBuffers), Number(capture.BufferLimit));

        public ICommand NextMaxBuffers { get; }

        public ICommand PreviousMaxBuffers { get; }

        private static EngineeringNumber Number(int value)
        {
            return new EngineeringNumber(value, EngineeringUnit.Empty);
        }

        private void OnCaptureChanged()
        {
            RaisePropertyChanged(nameof(MaxBuffers));
            this.RaiseCommandsCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            // Removing the handler stops the capture from calling back into this disposed view
            // model.
            if (disposing)
                capture.Changed -= OnCaptureChanged;
            base.Dispose(disposing);
        }
    }
}
