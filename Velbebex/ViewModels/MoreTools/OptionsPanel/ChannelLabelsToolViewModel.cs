namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The ChannelLabels tool as an item of the More Tools options panel.
    /// </summary>
    public class ChannelLabelsToolViewModel : MoreToolsViewModelBase
    {
        public ChannelLabelsToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
