namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The ResetConfiguration tool as an item of the More Tools options panel.
    /// </summary>
    public class ResetConfigurationToolViewModel : MoreToolsViewModelBase
    {
        public ResetConfigurationToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
