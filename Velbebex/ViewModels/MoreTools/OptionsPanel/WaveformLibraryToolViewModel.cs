namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The WaveformLibrary tool as an item of the More Tools options panel.
    /// </summary>
    public class WaveformLibraryToolViewModel : MoreToolsViewModelBase
    {
        public WaveformLibraryToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
