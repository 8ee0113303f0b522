namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The WaveformLibrary tool as a button of the favourites toolbar.
    /// </summary>
    public class WaveformLibraryToolbarViewModel : MoreToolsViewModelBase
    {
        public WaveformLibraryToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
