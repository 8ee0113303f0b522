namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The OpenFile tool as a button of the favourites toolbar.
    /// </summary>
    public class OpenDialogToolbarViewModel : MoreToolsViewModelBase
    {
        public OpenDialogToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
