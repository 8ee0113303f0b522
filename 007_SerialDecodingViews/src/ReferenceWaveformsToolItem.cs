/*
 * Creates the ReferenceWaveforms tile; its label key uses the singular ReferenceWaveform while the
 * image key uses the plural.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace SerialDecodingViews {
	public class ReferenceWaveformsToolItem : MoreToolsItemView {
		public ReferenceWaveformsToolItem (ReferenceWaveformsToolViewModel viewModel) : base (viewModel, "Toolbars.ReferenceWaveform.Label", "IconsImages.MoreTools_ReferenceWaveforms_alpha_216x136") {
		}
	}
}
