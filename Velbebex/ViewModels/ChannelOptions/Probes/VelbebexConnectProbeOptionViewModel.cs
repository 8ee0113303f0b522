using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// A probe that reports itself to the device, and its calibration. The stand-in device has no
    /// such probe connected, so there is nothing to show or calibrate.
    /// </summary>
    public class VelbebexConnectProbeOptionViewModel : ViewModelBase
    {
        public VelbebexConnectProbeOptionViewModel()
        {
            CalibrateProbe = new ActionCommand(null);
        }

        public bool IsAvailable => false;

        public bool IsCalibrationAvailable => false;

        public string ProbeName => null;

        public ICommand CalibrateProbe { get; }
    }
}
