/*
 * Creates the MathChannels tile; note that its image key spells the name as MathsChannels.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class MathChannelsToolItem : MoreToolsItemView {
		public MathChannelsToolItem (MathChannelsToolViewModel viewModel) : base (viewModel, "Toolbars.MathChannels.Label", "IconsImages.MoreTools_MathsChannels_alpha_216x136") {
		}
	}
}
