/*
 * Creates the OpenFile tile using the OpenMenuLabel key and the Open image.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class OpenFileToolItem : MoreToolsItemView {
		public OpenFileToolItem (OpenFileToolViewModel viewModel) : base (viewModel, "Toolbars.OpenMenuLabel", "IconsImages.MoreTools_Open_alpha_216x136") {
		}
	}
}
