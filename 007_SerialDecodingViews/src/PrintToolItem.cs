/*
 * Passes the Print label key and 216x136 image key to the shared tile base.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class PrintToolItem : MoreToolsItemView {
		public PrintToolItem (PrintToolViewModel viewModel) : base (viewModel, "Toolbars.Print.Label", "IconsImages.MoreTools_Print_alpha_216x136") {
		}
	}
}
