namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The SerialDecoding tool as an item of the More Tools options panel.
    /// </summary>
    public class SerialDecodingToolViewModel : MoreToolsViewModelBase
    {
        public SerialDecodingToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
