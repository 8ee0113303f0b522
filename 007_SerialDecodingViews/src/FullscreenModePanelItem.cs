/*
 * Creates a tools-panel entry for FullscreenMode, passing a label key and a 216x88 image key to
 * ToolsPanelItemView through constants.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace SerialDecodingViews {
	public class FullscreenModePanelItem : ToolsPanelItemView {
		const string TitleKey = "Toolbars.FullscreenMode.Label";
		const string ImageKey = "IconsImages.MoreTools_FullscreenMode_alpha_216x88";

		public FullscreenModePanelItem (FullscreenModeToolsPanelViewModel viewModel) : base (viewModel, TitleKey, ImageKey) {
		}
	}
}
