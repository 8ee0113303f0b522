namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The CopyAsImage tool as a button of the favourites toolbar.
    /// </summary>
    public class CopyAsImageToolbarViewModel : MoreToolsViewModelBase
    {
        public CopyAsImageToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
