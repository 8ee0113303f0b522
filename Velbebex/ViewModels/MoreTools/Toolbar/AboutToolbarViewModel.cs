namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The About tool as a button of the favourites toolbar.
    /// </summary>
    public class AboutToolbarViewModel : MoreToolsViewModelBase
    {
        public AboutToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
