namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The GuidedTests tool as a button of the favourites toolbar.
    /// </summary>
    public class GuidedTestsToolbarViewModel : MoreToolsViewModelBase
    {
        public GuidedTestsToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
