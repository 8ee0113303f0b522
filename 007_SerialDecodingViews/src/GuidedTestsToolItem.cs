/*
 * Passes the GuidedTests label key and 216x136 image key to the shared tile base.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class GuidedTestsToolItem : MoreToolsItemView {
		public GuidedTestsToolItem (GuidedTestsToolViewModel viewModel) : base (viewModel, "Toolbars.GuidedTests.Label", "IconsImages.MoreTools_GuidedTests_alpha_216x136") {
		}
	}
}
