/*
 * Passes the Masks label key and 216x136 image key to the shared tile base.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class MasksToolItem : MoreToolsItemView {
		public MasksToolItem (MasksToolViewModel viewModel) : base (viewModel, "Toolbars.Masks.Label", "IconsImages.MoreTools_Masks_alpha_216x136") {
		}
	}
}
