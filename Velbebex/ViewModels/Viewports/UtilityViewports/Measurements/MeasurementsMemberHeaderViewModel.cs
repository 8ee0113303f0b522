namespace Velbebex.ViewModels.Viewports.UtilityViewports.Measurements
{
    /// <summary>
    /// Tab of the utility viewport member that shows MeasurementsOptionsPanelViewModel.
    /// </summary>
    public class MeasurementsMemberHeaderViewModel : MemberHeaderViewModel
    {
        public MeasurementsMemberHeaderViewModel(string name, MeasurementsMemberBodyViewModel body) : base(name, body)
        {
        }
    }
}
