namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The AutoSetup tool as an item of the More Tools options panel.
    /// </summary>
    public class AutoSetupToolViewModel : MoreToolsViewModelBase
    {
        public AutoSetupToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
