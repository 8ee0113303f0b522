using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.Common.Types.Events;
using Velbebex.Services.EventPublishers;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The vehicle details window over the main window: OK keeps the details among the recent
    /// vehicles and closes it, Cancel closes it.
    /// </summary>
    public class VehicleDetailsViewModel : ViewModelBase
    {
        public VehicleDetailsViewModel(VehicleDetailsPropertiesViewModel properties)
        {
            VehicleDetailsPropertiesVm = properties;
            OK = new ActionCommand(() =>
            {
                properties.Remember();
                Close(Result.OK);
            });
            Cancel = new ActionCommand(() => Close(Result.Cancel));
        }

        public VehicleDetailsPropertiesViewModel VehicleDetailsPropertiesVm { get; }

        public ICommand OK { get; }

        public ICommand Cancel { get; }

        private static void Close(Result result)
        {
            VelbebexIoC.Default.Resolve<IEventPublisher>().Publish(LightboxClosingEvent.CreateClosingEvent(result));
        }
    }
}
