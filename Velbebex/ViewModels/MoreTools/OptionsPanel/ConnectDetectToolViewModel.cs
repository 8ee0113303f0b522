namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The ConnectDetect tool as an item of the More Tools options panel.
    /// </summary>
    public class ConnectDetectToolViewModel : MoreToolsViewModelBase
    {
        public ConnectDetectToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
