/*
 * Toolbar entry for notes that hands its key, its icon, kSidePanelFontSize and kToolbarHeight to
 * MoreToolsItem, then calls Invalidate on the view model once the base is built.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    public class NotesToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.Notes.Label";
        private const string imagename = "IconsImages.MoreTools_Notes_alpha_216x88";
        public NotesToolbarView(NotesToolbarViewModel dataContext) : base(dataContext, localizedtext, imagename, kSidePanelFontSize, kToolbarHeight)
        {
            dataContext.Invalidate();
        }
        
    }
}
