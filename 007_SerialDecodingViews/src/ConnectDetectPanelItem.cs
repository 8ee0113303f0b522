/*
 * Creates a tools-panel entry for ConnectDetect, passing a label key and a 216x88 image key to
 * ToolsPanelItemView through constants.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace SerialDecodingViews {
	public class ConnectDetectPanelItem : ToolsPanelItemView {
		const string TitleKey = "Toolbars.ConnectDetect.Label";
		const string ImageKey = "IconsImages.MoreTools_ConnectDetect_alpha_216x88";

		public ConnectDetectPanelItem (ConnectDetectToolsPanelViewModel viewModel) : base (viewModel, TitleKey, ImageKey) {
		}
	}
}
