namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The VehicleDetails tool as a button of the favourites toolbar.
    /// </summary>
    public class VehicleDetailsToolbarViewModel : MoreToolsViewModelBase
    {
        public VehicleDetailsToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
