/*
 * Creates the WaveformLibrary tile from its label key and 216x136 image key, with no extra
 * behaviour.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class WaveformLibraryToolItem : MoreToolsItemView {
		public WaveformLibraryToolItem (WaveformLibraryToolViewModel viewModel) : base (viewModel, "Toolbars.WaveformLibrary.Label", "IconsImages.MoreTools_WaveformLibrary_alpha_216x136") {
		}
	}
}
