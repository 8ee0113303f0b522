namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The Viewports tool as a button of the favourites toolbar.
    /// </summary>
    public class ViewportsToolbarViewModel : MoreToolsViewModelBase
    {
        public ViewportsToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
