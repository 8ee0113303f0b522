namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The Masks tool as a button of the favourites toolbar.
    /// </summary>
    public class MasksToolbarViewModel : MoreToolsViewModelBase
    {
        public MasksToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
