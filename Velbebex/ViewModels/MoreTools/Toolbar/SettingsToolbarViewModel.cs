namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The Settings tool as a button of the favourites toolbar.
    /// </summary>
    public class SettingsToolbarViewModel : MoreToolsViewModelBase
    {
        public SettingsToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
