namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The ResetConfiguration tool as a button of the favourites toolbar.
    /// </summary>
    public class ResetConfigurationToolbarViewModel : MoreToolsViewModelBase
    {
        public ResetConfigurationToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
