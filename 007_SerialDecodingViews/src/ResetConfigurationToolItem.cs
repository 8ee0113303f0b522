/*
 * Creates the ResetConfiguration tile using the shorter ResetConfig label key and the full-name
 * image key.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class ResetConfigurationToolItem : MoreToolsItemView {
		public ResetConfigurationToolItem (ResetConfigurationToolViewModel viewModel) : base (viewModel, "Toolbars.ResetConfig.Label", "IconsImages.MoreTools_ResetConfiguration_alpha_216x136") {
		}
	}
}
