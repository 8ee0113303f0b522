/*
 * Creates a MoreTools tile for ConnectDetect using the 216x136 image, while the panel entry uses a
 * 216x88 variant.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class ConnectDetectToolItem : MoreToolsItemView {
		public ConnectDetectToolItem (ConnectDetectToolViewModel viewModel) : base (viewModel, "Toolbars.ConnectDetect.Label", "IconsImages.MoreTools_ConnectDetect_alpha_216x136") {
		}
	}
}
