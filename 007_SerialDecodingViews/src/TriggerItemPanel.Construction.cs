using System.Reactive.Disposables;
using AppKit;
using Velbebex.ViewModels.Triggers;

namespace SerialDecodingViews {
	public partial class TriggerItemPanel {
		/// <summary>
		/// One trigger type in the window of types, pictured above its title; a click chooses it.
		/// </summary>
		public TriggerItemPanel(TriggerTypeSelectionItemViewModel viewModel)
			: base(TriggerLocalisationHelper.TriggerTitle(viewModel.Name), TriggerLocalisationHelper.TriggerImageId(viewModel.Name)) {
			_bindings = new CompositeDisposable();
			ImagePosition = NSCellImagePosition.ImageAbove;
			_bindings.Add(this.BindCommand(viewModel.Select));
		}
	}
}
