namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The CopyAsText tool as an item of the More Tools options panel.
    /// </summary>
    public class CopyAsTextToolViewModel : MoreToolsViewModelBase
    {
        public CopyAsTextToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
