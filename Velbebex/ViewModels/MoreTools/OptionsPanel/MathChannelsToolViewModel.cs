namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The MathChannels tool as an item of the More Tools options panel.
    /// </summary>
    public class MathChannelsToolViewModel : MoreToolsViewModelBase
    {
        public MathChannelsToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
