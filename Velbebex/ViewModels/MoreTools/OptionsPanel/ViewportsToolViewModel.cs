namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The Viewports tool as an item of the More Tools options panel.
    /// </summary>
    public class ViewportsToolViewModel : MoreToolsViewModelBase
    {
        public ViewportsToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
