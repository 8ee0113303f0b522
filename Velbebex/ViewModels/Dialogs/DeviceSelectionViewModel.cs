using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The choice of a device to open, among the devices found; Close ends the choice (IsClosed).
    /// </summary>
    public class DeviceSelectionViewModel : ViewModelBase
    {
        private bool isClosed;

        public DeviceSelectionViewModel(IEnumerable<DeviceItemViewModel> devices)
        {
            Devices = new ObservableCollection<DeviceItemViewModel>(devices);
            CloseCommand = new ActionCommand(() => IsClosed = true);
        }

        public ObservableCollection<DeviceItemViewModel> Devices { get; }

        public bool IsClosed
        {
            get => isClosed;
            private set => SetProperty(ref isClosed, value);
        }

        public ICommand CloseCommand { get; }
    }
}
