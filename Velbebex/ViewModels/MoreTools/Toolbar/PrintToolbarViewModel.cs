namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The Print tool as a button of the favourites toolbar.
    /// </summary>
    public class PrintToolbarViewModel : MoreToolsViewModelBase
    {
        public PrintToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
