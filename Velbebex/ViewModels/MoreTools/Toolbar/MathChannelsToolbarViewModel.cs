namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The MathChannels tool as a button of the favourites toolbar.
    /// </summary>
    public class MathChannelsToolbarViewModel : MoreToolsViewModelBase
    {
        public MathChannelsToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
