namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The CopyAsImage tool as an item of the More Tools options panel.
    /// </summary>
    public class CopyAsImageToolViewModel : MoreToolsViewModelBase
    {
        public CopyAsImageToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
