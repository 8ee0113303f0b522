namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The Notes tool as a button of the favourites toolbar.
    /// </summary>
    public class NotesToolbarViewModel : MoreToolsViewModelBase
    {
        public NotesToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
