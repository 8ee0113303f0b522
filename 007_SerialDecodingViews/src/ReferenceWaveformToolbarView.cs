/*
 * Toolbar entry for reference waveforms that passes ConstantTable.GetFloat(57) instead of
 * kSidePanelFontSize as the fourth base argument, then calls Invalidate on the view model.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    public class ReferenceWaveformToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.ReferenceWaveform.Label";
        private const string imagename = "IconsImages.MoreTools_ReferenceWaveforms_alpha_216x88";
        public ReferenceWaveformToolbarView(ReferenceWaveformToolbarViewModel dataContext): base(dataContext, localizedtext, imagename, ConstantTable.GetFloat(57), kToolbarHeight)
        {
            dataContext.Invalidate();
        }        
    }
}
