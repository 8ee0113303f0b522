/*
 * A partial themed button whose disposal releases its CompositeDisposable of bindings before the
 * base class disposes.
 */
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.Helpers;
using Velbebex.ViewModels.Dialogs.ColorPicker;

namespace SerialDecodingViews {
	public partial class TriggerItemPanel : ThemedButton {
		private readonly CompositeDisposable _bindings;

		protected override void Dispose(bool disposing) {
			if (disposing) {
				this._bindings.Dispose();
			}
			
			base.Dispose(disposing);
		}
	}
}
