/*
 * Passes the Measurements label key and 216x136 image key to the shared tile base.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class MeasurementsToolItem : MoreToolsItemView {
		public MeasurementsToolItem (MeasurementsToolViewModel viewModel) : base (viewModel, "Toolbars.Measurements.Label", "IconsImages.MoreTools_Measurements_alpha_216x136") {
		}
	}
}
