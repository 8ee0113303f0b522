namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The Masks tool as an item of the More Tools options panel.
    /// </summary>
    public class MasksToolViewModel : MoreToolsViewModelBase
    {
        public MasksToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
