/*
 * Creates a tools-panel entry for VehicleDetails, reusing the VehicleDetails string key as its
 * title and a 216x88 image.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace SerialDecodingViews {
  public class VehicleDetailsPanelItem : ToolsPanelItemView {
    const string TitleKey = "VehicleDetails.VehicleDetails";
    const string ImageKey = "IconsImages.MoreTools_VehicleDetails_alpha_216x88";

    public VehicleDetailsPanelItem (VehicleDetailsToolsPanelViewModel viewModel) : base (viewModel, TitleKey, ImageKey) {
    }
  }
}
