/*
 * Passes the CopyAsImage label key and image key to MoreToolsItemView and adds no further logic.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class CopyAsImageToolItem : MoreToolsItemView {
		public CopyAsImageToolItem (CopyAsImageToolViewModel viewModel) : base (viewModel, "Toolbars.CopyAsImage.Label", "IconsImages.MoreTools_CopyAsImage_alpha_216x136") {
		}
	}
}
