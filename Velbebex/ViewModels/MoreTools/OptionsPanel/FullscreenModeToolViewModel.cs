namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The FullscreenMode tool as an item of the More Tools options panel.
    /// </summary>
    public class FullscreenModeToolViewModel : MoreToolsViewModelBase
    {
        public FullscreenModeToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
