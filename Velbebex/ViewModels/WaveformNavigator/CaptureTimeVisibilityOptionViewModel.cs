/*
 * Holds one on/off option for showing capture times, on by default. It is set through two commands
 * and read through a pair of properties that are always each other's opposite.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>
    /// Whether the navigator's thumbnails show when their waveforms were captured.
    /// </summary>
    public class CaptureTimeVisibilityOptionViewModel : ViewModelBase
    {
        private bool isCaptureTimeOn = true;

        public CaptureTimeVisibilityOptionViewModel()
        {
            OnCommand = new ActionCommand(() => IsCaptureTimeOn = true);
            OffCommand = new ActionCommand(() => IsCaptureTimeOn = false);
        }

        public ICommand OnCommand { get; }

        public ICommand OffCommand { get; }

        public bool IsCaptureTimeOn
        {
            get => isCaptureTimeOn;
            private set
            {
                // IsCaptureTimeOff has no field of its own, so its change is raised here whenever
                // the on value actually changes.
                if (SetProperty(ref isCaptureTimeOn, value))
                    RaisePropertyChanged(nameof(IsCaptureTimeOff));
            }
        }

        public bool IsCaptureTimeOff => !isCaptureTimeOn;
    }
}
