/*
 * Toolbar entry for rulers that passes its key, its icon, kSidePanelFontSize and kToolbarHeight to
 * MoreToolsItem, then calls Invalidate on the view model.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    public  class RulersToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.Rulers.Label";
        private const string imagename = "IconsImages.MoreTools_Ruler_alpha_216x88";
        public RulersToolbarView(RulersToolbarViewModel dataContext) : base(dataContext, localizedtext, imagename, kSidePanelFontSize, kToolbarHeight)
        {
            dataContext.Invalidate();
        }
    }
}
