/*
 * Gives the shared tile base the AutoSetup label key and its 216x136 icon key, and adds no
 * behaviour of its own.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class AutoSetupToolItem : MoreToolsItemView {
		public AutoSetupToolItem (AutoSetupToolViewModel viewModel) : base (viewModel, "Toolbars.AutoSetup.Label", "IconsImages.MoreTools_AutoSetup_alpha_216x136") {
		}
	}
}
