namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The ChannelLabels tool as a button of the favourites toolbar.
    /// </summary>
    public class ChannelLabelsToolbarViewModel : MoreToolsViewModelBase
    {
        public ChannelLabelsToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
