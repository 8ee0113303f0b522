/*
 * Toolbar entry for settings that passes Constant.kSideBarFontSize rather than the inherited
 * kSidePanelFontSize as the fourth base argument, then calls Invalidate on the view model.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    public class SettingsToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.Settings.Label";
        private const string imagename = "IconsImages.MoreTools_Settings_alpha_216x88";
        public SettingsToolbarView(SettingsToolbarViewModel dataContext) : base(dataContext, localizedtext, imagename, Constant.kSideBarFontSize, kToolbarHeight)
        {
            dataContext.Invalidate();
        }
    }
}
