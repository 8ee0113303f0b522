/*
 * Toolbar entry for the waveform library that passes its key, its icon, kSidePanelFontSize and
 * kToolbarHeight to MoreToolsItem, then calls Invalidate on the view model.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    public class WaveformLibraryToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.WaveformLibrary.Label";
        private const string imagename = "IconsImages.MoreTools_WaveformLibrary_alpha_216x88";
        public WaveformLibraryToolbarView(WaveformLibraryToolbarViewModel dataContext) : base(dataContext, localizedtext, imagename, kSidePanelFontSize, kToolbarHeight)
        {
            dataContext.Invalidate();
        }

    }
}
