namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The Instruments tool as an item of the More Tools options panel.
    /// </summary>
    public class InstrumentsToolViewModel : MoreToolsViewModelBase
    {
        public InstrumentsToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
