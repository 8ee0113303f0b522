/*
 * Passes the Settings label key and 216x136 image key to MoreToolsItemView and adds no further
 * logic.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class SettingsToolItem : MoreToolsItemView {
		public SettingsToolItem (SettingsToolViewModel viewModel) : base (viewModel, "Toolbars.Settings.Label", "IconsImages.MoreTools_Settings_alpha_216x136") {
		}
	}
}
