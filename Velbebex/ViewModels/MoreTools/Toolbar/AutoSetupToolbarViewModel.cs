namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The AutoSetup tool as a button of the favourites toolbar.
    /// </summary>
    public class AutoSetupToolbarViewModel : MoreToolsViewModelBase
    {
        public AutoSetupToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
