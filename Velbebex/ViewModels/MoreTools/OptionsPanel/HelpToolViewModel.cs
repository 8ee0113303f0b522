namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The Help tool as an item of the More Tools options panel.
    /// </summary>
    public class HelpToolViewModel : MoreToolsViewModelBase
    {
        public HelpToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
