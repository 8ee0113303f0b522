/*
 * Creates a MoreTools tile for ConnectDevice with its label key and 216x136 image key and nothing
 * else.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class ConnectDeviceToolItem : MoreToolsItemView {
		public ConnectDeviceToolItem (ConnectDeviceToolViewModel viewModel) : base (viewModel, "Toolbars.ConnectDevice.Label", "IconsImages.MoreTools_ConnectDevice_alpha_216x136") {
		}
	}
}
