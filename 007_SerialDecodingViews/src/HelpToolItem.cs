/*
 * Passes the Help label key and 216x136 image key to the shared tile base.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class HelpToolItem : MoreToolsItemView {
		public HelpToolItem (HelpToolViewModel viewModel) : base (viewModel, "Toolbars.Help.Label", "IconsImages.MoreTools_Help_alpha_216x136") {
		}
	}
}
