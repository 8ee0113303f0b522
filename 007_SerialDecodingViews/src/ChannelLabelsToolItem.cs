/*
 * Reuses the channel labels window-title key as this tile's label and pairs it with the
 * ChannelLabels image.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class ChannelLabelsToolItem : MoreToolsItemView {
		public ChannelLabelsToolItem (ChannelLabelsToolViewModel viewModel) : base (viewModel, "ChannelLabels.ChannelLabelsToolWindowTitle", "IconsImages.MoreTools_ChannelLabels_alpha_216x136") {
		}
	}
}
