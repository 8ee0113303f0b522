using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	/// <summary>
	/// Only tile here that starts checked, which shows the tool button's image from construction.
	/// </summary>
	public class InstrumentsToolItem : MoreToolsItemView {
		public InstrumentsToolItem (InstrumentsToolViewModel viewModel) : base (viewModel, "Toolbars.Instruments.Label", "IconsImages.MoreTools_Instruments_alpha_216x136") {
			// Set after the base constructor has built the tool button, so the property has a
			// target.
			IsChecked = true;
		}
	}
}
