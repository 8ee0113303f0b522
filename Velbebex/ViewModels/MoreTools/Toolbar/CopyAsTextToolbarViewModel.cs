namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The CopyAsText tool as a button of the favourites toolbar.
    /// </summary>
    public class CopyAsTextToolbarViewModel : MoreToolsViewModelBase
    {
        public CopyAsTextToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
