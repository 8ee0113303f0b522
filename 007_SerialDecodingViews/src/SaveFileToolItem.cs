/*
 * Creates the SaveFile tile using the SaveDialog label key and the Save image.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class SaveFileToolItem : MoreToolsItemView {
		public SaveFileToolItem (SaveFileToolViewModel viewModel) : base (viewModel, "Toolbars.SaveDialog.Label", "IconsImages.MoreTools_Save_alpha_216x136") {
		}
	}
}
