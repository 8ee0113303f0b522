namespace Velbebex.ViewModels.Viewports.UtilityViewports.Measurements
{
    /// <summary>
    /// Body of the utility viewport member that shows MeasurementsOptionsPanelViewModel.
    /// </summary>
    public class MeasurementsMemberBodyViewModel : MemberBodyViewModel
    {
        public MeasurementsMemberBodyViewModel(Velbebex.ViewModels.OptionsPanel.MeasurementsOptionsPanelViewModel content) : base(content)
        {
        }
    }
}
