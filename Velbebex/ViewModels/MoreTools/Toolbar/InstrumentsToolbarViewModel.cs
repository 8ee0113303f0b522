namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The Instruments tool as a button of the favourites toolbar.
    /// </summary>
    public class InstrumentsToolbarViewModel : MoreToolsViewModelBase
    {
        public InstrumentsToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
