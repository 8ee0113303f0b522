/*
 * Toolbar entry for feedback that passes ConstantTable.GetFloat(58), unlike the 57 used by several
 * siblings, as the fourth base argument, then calls Invalidate on the view model.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    public class SendFeedbackToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.SendFeedback.Label";
        private const string imagename = "IconsImages.MoreTools_SendFeedback_alpha_216x88";
        public SendFeedbackToolbarView(SendFeedbackToolbarViewModel dataContext) : base(dataContext, localizedtext, imagename,ConstantTable.GetFloat(58),kToolbarHeight)
        {
            dataContext.Invalidate();
        }        
    }
}
