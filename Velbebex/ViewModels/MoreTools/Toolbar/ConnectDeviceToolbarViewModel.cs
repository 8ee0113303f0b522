namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The ConnectDevice tool as a button of the favourites toolbar.
    /// </summary>
    public class ConnectDeviceToolbarViewModel : MoreToolsViewModelBase
    {
        public ConnectDeviceToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
