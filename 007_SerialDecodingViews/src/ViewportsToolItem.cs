/*
 * Passes the Viewports label key and 216x136 image key to MoreToolsItemView and adds no further
 * logic.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class ViewportsToolItem : MoreToolsItemView {
		public ViewportsToolItem (ViewportsToolViewModel viewModel) : base (viewModel, "Toolbars.Viewports.Label", "IconsImages.MoreTools_Viewports_alpha_216x136") {
		}
	}
}
