/*
 * A button that shows a probe's name, runs the view model's SelectProbe command when clicked, and
 * restyles itself whenever the view model's Selected value changes. The constructor sets the title
 * and size constraints first, then wires the command and the Selected subscription into one
 * CompositeDisposable, and finally invalidates the view model. Disposing the button releases those
 * bindings.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.ChannelOptions.Probes;

namespace SerialDecodingViews {
	public class ProbeChildButtonView : ThemedButton3 {
		private ProbeChildButtonViewModel viewModel;
		private readonly CompositeDisposable disposable;

		public ProbeChildButtonView(ProbeChildButtonViewModel viewModel) {
			disposable = new CompositeDisposable();

			TranslatesAutoresizingMaskIntoConstraints = false;
			Font = AppFonts.SystemFont;

			this.viewModel = viewModel;

			Initialize();
			BindData();
			((ViewModelBase)this.viewModel).Invalidate();
		}

		private void Initialize() {
			Title = viewModel.ProbeName;

			AddConstraints(new[] {
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, 1f, 80),
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 20)
			});
		}

		private void BindData() {
			disposable.Add((IDisposable)CommandBindingExtensions.BindCommand(this, viewModel.SelectProbe));

			// The subscription joins the same CompositeDisposable, so disposing the button stops
			// UpdateStyle from being called on a released view.
			disposable.Add(viewModel.AttachMethodUp(() => viewModel.Selected, UpdateStyle));

			// Applied once right away so the look matches the current Selected value without
			// waiting for a change notification.
			UpdateStyle(viewModel.Selected);
		}

		private void UpdateStyle(bool selected) {
			BackgroundTheme = selected ? ThemeArgs.BUTTON_DEFAULT : ThemeArgs.BUTTON;
			TextTheme = selected ? ThemeArgs.BUTTON_BORDER_SELECTED : ThemeArgs.BUTTON_BORDER_DEFAULT;
			BorderTheme = selected ? ThemeArgs.BUTTON_DEFAULT : ThemeArgs.BUTTON;
			HighlightedBorderTheme = ThemeArgs.BUTTON_TEXT_DEFAULT;
			HighlightedTextTheme = ThemeArgs.BUTTON_SHADOW_DEFAULT;
		}

		/// <summary>
		/// Selection is read back from the background theme, which UpdateStyle sets to
		/// BUTTON_DEFAULT only when selected.
		/// </summary>
		internal bool IsSelectedTheme => BackgroundTheme == ThemeArgs.BUTTON_DEFAULT;

		protected override void Dispose(bool disposing) {
			if (disposing) {
				disposable.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
