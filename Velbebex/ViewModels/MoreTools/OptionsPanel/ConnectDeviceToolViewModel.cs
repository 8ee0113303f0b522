namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The ConnectDevice tool as an item of the More Tools options panel.
    /// </summary>
    public class ConnectDeviceToolViewModel : MoreToolsViewModelBase
    {
        public ConnectDeviceToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
