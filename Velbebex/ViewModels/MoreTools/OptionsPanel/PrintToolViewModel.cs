namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The Print tool as an item of the More Tools options panel.
    /// </summary>
    public class PrintToolViewModel : MoreToolsViewModelBase
    {
        public PrintToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
