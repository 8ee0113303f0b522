namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The Help tool as a button of the favourites toolbar.
    /// </summary>
    public class HelpToolbarViewModel : MoreToolsViewModelBase
    {
        public HelpToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
