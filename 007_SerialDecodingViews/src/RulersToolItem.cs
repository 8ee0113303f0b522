/*
 * Creates the Rulers tile using the Rulers label key and the singular Ruler image key.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class RulersToolItem : MoreToolsItemView {
		public RulersToolItem (RulersToolViewModel viewModel) : base (viewModel, "Toolbars.Rulers.Label", "IconsImages.MoreTools_Ruler_alpha_216x136") {
		}
	}
}
