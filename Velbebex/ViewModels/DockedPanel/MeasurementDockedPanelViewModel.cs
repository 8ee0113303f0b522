using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.DockedPanel
{
    /// <summary>
    /// The docked panel's view of the measurements: their grid.
    /// </summary>
    public class MeasurementDockedPanelViewModel : ViewModelBase
    {
        public MeasurementDockedPanelViewModel(MeasurementMainGridViewModel measurementMainGridViewModel)
        {
            MeasurementMainGridViewModel = measurementMainGridViewModel;
        }

        public MeasurementMainGridViewModel MeasurementMainGridViewModel { get; }
    }
}
