namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The VehicleDetails tool as an item of the More Tools options panel.
    /// </summary>
    public class VehicleDetailsToolViewModel : MoreToolsViewModelBase
    {
        public VehicleDetailsToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
