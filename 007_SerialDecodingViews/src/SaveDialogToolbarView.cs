/*
 * Toolbar entry that uses the Toolbars.SaveDialog.Label key with the standard font and height
 * values, and calls Invalidate on its view model after the base constructor has run.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    public class SaveDialogToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.SaveDialog.Label";
        private const string imagename = "IconsImages.MoreTools_Save_alpha_216x88";
        public SaveDialogToolbarView(SaveDialogToolbarViewModel dataContext) : base(dataContext, localizedtext, imagename, kSidePanelFontSize, kToolbarHeight)
        {
            dataContext.Invalidate();
        }
        
    }
}
