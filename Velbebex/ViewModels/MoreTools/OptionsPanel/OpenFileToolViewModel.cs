namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The OpenFile tool as an item of the More Tools options panel.
    /// </summary>
    public class OpenFileToolViewModel : MoreToolsViewModelBase
    {
        public OpenFileToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
