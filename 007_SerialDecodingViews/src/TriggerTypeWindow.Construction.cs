using System.Reactive.Disposables;
using CoreGraphics;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Triggers;

namespace SerialDecodingViews {
	public partial class TriggerTypeWindow {
		/// <summary>
		/// The window of trigger types the view locator makes from the type selection's view
		/// model: a grid of the types, titled by its localised name, which closes once a type is
		/// chosen.
		/// </summary>
		public TriggerTypeWindow(TriggerTypeSelectionOptionViewModel viewModel)
			: base(new CGRect(0, 0, 225, 225), STYLE, NSBackingStore.Buffered, false) {
			_viewModel = viewModel;
			_disposables = new CompositeDisposable();
			_viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
			InitializeView();
			_disposables.Add(this.Localize(() => Title, "Triggers.Type"));
			// Choosing a type closes the window.
			foreach (var item in viewModel.AvailableTypeCollection)
				_disposables.Add(item.AttachMethodUp(() => item.IsSelected, selected => {
					if (selected && IsVisible)
						Close();
				}));
		}
	}
}
