namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The About tool as an item of the More Tools options panel.
    /// </summary>
    public class AboutToolViewModel : MoreToolsViewModelBase
    {
        public AboutToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
