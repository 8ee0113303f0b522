/*
 * Toolbar entry for printing that passes its key, its icon and the usual kSidePanelFontSize and
 * kToolbarHeight to MoreToolsItem, then calls Invalidate on its view model.
 */
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    public class PrintToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.Print.Label";
        private const string imagename = "IconsImages.MoreTools_Print_alpha_216x88";
        public PrintToolbarView(PrintToolbarViewModel dataContext) : base(dataContext, localizedtext, imagename, kSidePanelFontSize, kToolbarHeight)
        {
            dataContext.Invalidate();
        }
    }
}
