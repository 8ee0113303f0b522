namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The ReferenceWaveforms tool as a button of the favourites toolbar.
    /// </summary>
    public class ReferenceWaveformToolbarViewModel : MoreToolsViewModelBase
    {
        public ReferenceWaveformToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
