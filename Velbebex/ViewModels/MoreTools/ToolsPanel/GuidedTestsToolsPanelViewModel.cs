namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The GuidedTests tool as a tile of the tools panel.
    /// </summary>
    public class GuidedTestsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public GuidedTestsToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
