namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The FullscreenMode tool as a button of the favourites toolbar.
    /// </summary>
    public class FullscreenModeToolbarViewModel : MoreToolsViewModelBase
    {
        public FullscreenModeToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
