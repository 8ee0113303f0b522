/*
 * Toolbar entry for resetting the configuration that, like the reference waveform entry, passes
 * ConstantTable.GetFloat(57) as the fourth base argument, then calls Invalidate on the view model.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    public class ResetConfigurationToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.ResetConfig.Label";
        private const string imagename = "IconsImages.MoreTools_ResetConfiguration_alpha_216x88";
        public ResetConfigurationToolbarView(ResetConfigurationToolbarViewModel dataContext) : base(dataContext, localizedtext, imagename,ConstantTable.GetFloat(57),kToolbarHeight)
        {
            dataContext.Invalidate();
        }
        
    }
}
