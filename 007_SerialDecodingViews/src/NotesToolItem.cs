/*
 * Passes the Notes label key and 216x136 image key to the shared tile base.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class NotesToolItem : MoreToolsItemView {
		public NotesToolItem (NotesToolViewModel viewModel) : base (viewModel, "Toolbars.Notes.Label", "IconsImages.MoreTools_Notes_alpha_216x136") {
		}
	}
}
