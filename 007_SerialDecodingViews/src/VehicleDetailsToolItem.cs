/*
 * Creates a MoreTools tile for VehicleDetails, reusing the VehicleDetails string key as its label,
 * with a 216x136 image.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class VehicleDetailsToolItem : MoreToolsItemView {
		public VehicleDetailsToolItem (VehicleDetailsToolViewModel viewModel) : base (viewModel, "VehicleDetails.VehicleDetails", "IconsImages.MoreTools_VehicleDetails_alpha_216x136") {
		}
	}
}
