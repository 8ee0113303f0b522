namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The Notes tool as an item of the More Tools options panel.
    /// </summary>
    public class NotesToolViewModel : MoreToolsViewModelBase
    {
        public NotesToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
