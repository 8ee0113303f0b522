namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The Rulers tool as a button of the favourites toolbar.
    /// </summary>
    public class RulersToolbarViewModel : MoreToolsViewModelBase
    {
        public RulersToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
