/*
 * Passes the CopyAsText label key and image key to MoreToolsItemView and adds no further logic.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class CopyAsTextToolItem : MoreToolsItemView {
		public CopyAsTextToolItem (CopyAsTextToolViewModel viewModel) : base (viewModel, "Toolbars.CopyAsText.Label", "IconsImages.MoreTools_CopyAsText_alpha_216x136") {
		}
	}
}
