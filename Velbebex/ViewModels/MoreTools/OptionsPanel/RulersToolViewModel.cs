namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The Rulers tool as an item of the More Tools options panel.
    /// </summary>
    public class RulersToolViewModel : MoreToolsViewModelBase
    {
        public RulersToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
