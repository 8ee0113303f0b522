/*
 * Toolbar entry for viewports that writes its key and icon inline, passes the standard font and
 * height values, and then calls Invalidate on the view model.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    public class ViewportsToolbarView : MoreToolsItem
    {
        public ViewportsToolbarView(ViewportsToolbarViewModel dataContext) : base(dataContext, "Toolbars.Viewports.Label", "IconsImages.MoreTools_Viewports_alpha_216x88", kSidePanelFontSize, kToolbarHeight)
        {
            dataContext.Invalidate();
        }   
    }
}
