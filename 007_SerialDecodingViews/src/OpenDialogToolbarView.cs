/*
 * Toolbar entry that uses the Toolbars.OpenMenuLabel key with the standard font and height values,
 * and calls Invalidate on the view model after the base constructor has run.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    public class OpenDialogToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.OpenMenuLabel";
        private const string imagename = "IconsImages.MoreTools_Open_alpha_216x88";
        public OpenDialogToolbarView(OpenDialogToolbarViewModel dataContext) : base(dataContext, localizedtext, imagename,kSidePanelFontSize,kToolbarHeight)
        {
            dataContext.Invalidate();
        }
    }
}
