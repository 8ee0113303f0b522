/*
 * Creates a MoreTools tile for FullscreenMode; it shares the label key with the panel entry but
 * uses the 216x136 image.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class FullscreenModeToolItem : MoreToolsItemView {
		public FullscreenModeToolItem (FullscreenModeToolViewModel viewModel) : base (viewModel, "Toolbars.FullscreenMode.Label", "IconsImages.MoreTools_FullscreenMode_alpha_216x136") {
		}
	}
}
