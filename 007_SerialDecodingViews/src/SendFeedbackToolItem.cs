/*
 * Passes the SendFeedback label key and 216x136 image key to MoreToolsItemView and adds no further
 * logic.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class SendFeedbackToolItem : MoreToolsItemView {
		public SendFeedbackToolItem (SendFeedbackToolViewModel viewModel) : base (viewModel, "Toolbars.SendFeedback.Label", "IconsImages.MoreTools_SendFeedback_alpha_216x136") {
		}
	}
}
