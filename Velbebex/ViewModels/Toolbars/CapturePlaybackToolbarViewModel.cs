/*
 * Drives a single start/stop button from the capture. Toggle checks IsRunning at the moment it
 * runs to choose Stop or Start. Each Changed event from the capture raises PropertyChanged for
 * IsRunning, so the button follows the capture whichever way it was started or stopped.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Capture;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The start and stop button: Toggle starts capturing when stopped and stops it when running.
    /// </summary>
    public class CapturePlaybackToolbarViewModel : ViewModelBase
    {
        private readonly StandInCapture capture;

        public CapturePlaybackToolbarViewModel(StandInCapture capture)
        {
            this.capture = capture;
            Toggle = new ActionCommand(() =>
            {
                // The state is read when the command executes, not cached. A capture stopped
                // elsewhere is therefore started by the next click.
                if (capture.IsRunning)
                    capture.Stop();
                else
                    capture.Start();
            });
            capture.Changed += OnCaptureChanged;
        }

        public ICommand Toggle { get; }

        public bool IsRunning => capture.IsRunning;

        private void OnCaptureChanged()
        {
            RaisePropertyChanged(nameof(IsRunning));
        }

        protected override void Dispose(bool disposing)
        {
            // Removing the handler stops the capture's event from holding a reference to this view
            // model.
            if (disposing)
                capture.Changed -= OnCaptureChanged;
            base.Dispose(disposing);
        }
    }
}
