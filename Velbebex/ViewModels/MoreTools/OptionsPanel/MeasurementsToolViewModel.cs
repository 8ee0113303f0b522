namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The Measurements tool as an item of the More Tools options panel.
    /// </summary>
    public class MeasurementsToolViewModel : MoreToolsViewModelBase
    {
        public MeasurementsToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
