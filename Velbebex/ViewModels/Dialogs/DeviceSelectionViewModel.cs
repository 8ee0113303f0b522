using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The choice of a device to open, among the devices found.
    /// </summary>
    public class DeviceSelectionViewModel : ViewModelBase
    {
    }
}
