namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The SerialDecoding tool as a button of the favourites toolbar.
    /// </summary>
    public class SerialDecodingToolbarViewModel : MoreToolsViewModelBase
    {
        public SerialDecodingToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
