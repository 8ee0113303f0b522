namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The GuidedTests tool as an item of the More Tools options panel.
    /// </summary>
    public class GuidedTestsToolViewModel : MoreToolsViewModelBase
    {
        public GuidedTestsToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
