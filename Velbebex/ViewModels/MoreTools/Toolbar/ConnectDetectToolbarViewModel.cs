namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The ConnectDetect tool as a button of the favourites toolbar.
    /// </summary>
    public class ConnectDetectToolbarViewModel : MoreToolsViewModelBase
    {
        public ConnectDetectToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
