namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The Measurements tool as a button of the favourites toolbar.
    /// </summary>
    public class MeasurementsToolbarViewModel : MoreToolsViewModelBase
    {
        public MeasurementsToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
