namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The SaveFile tool as a button of the favourites toolbar.
    /// </summary>
    public class SaveDialogToolbarViewModel : MoreToolsViewModelBase
    {
        public SaveDialogToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
