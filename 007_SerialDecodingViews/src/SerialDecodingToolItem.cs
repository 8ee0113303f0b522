/*
 * Creates the SerialDecoding tile from its label key and 216x136 image key, with no extra
 * behaviour.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class SerialDecodingToolItem : MoreToolsItemView {
		public SerialDecodingToolItem (SerialDecodingToolViewModel viewModel) : base (viewModel, "Toolbars.SerialDecoding.Label", "IconsImages.MoreTools_SerialDecoding_alpha_216x136") {
		}
	}
}
