namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The ReferenceWaveforms tool as an item of the More Tools options panel.
    /// </summary>
    public class ReferenceWaveformsToolViewModel : MoreToolsViewModelBase
    {
        public ReferenceWaveformsToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
