namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The SaveFile tool as an item of the More Tools options panel.
    /// </summary>
    public class SaveFileToolViewModel : MoreToolsViewModelBase
    {
        public SaveFileToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
