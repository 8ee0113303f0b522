/*
 * Gives the shared tile base the localisation key for the About label and its 216x136 image key.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class AboutToolItem : MoreToolsItemView {
		public AboutToolItem (AboutToolViewModel viewModel) : base (viewModel, "Toolbars.About.Label", "IconsImages.MoreTools_AboutGarraRio_alpha_216x136") {
		}
	}
}
