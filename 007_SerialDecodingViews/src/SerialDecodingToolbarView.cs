/*
 * Toolbar entry for serial decoding that passes ConstantTable.GetFloat(57) as the fourth base
 * argument and kToolbarHeight as the last, then calls Invalidate on the view model.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    public class SerialDecodingToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.SerialDecoding.Label";
        private const string imagename = "IconsImages.MoreTools_SerialDecoding_alpha_216x88";
        public SerialDecodingToolbarView(SerialDecodingToolbarViewModel dataContext) : base(dataContext, localizedtext, imagename,ConstantTable.GetFloat(57),kToolbarHeight)
        {
            dataContext.Invalidate();
        }
    }
}
