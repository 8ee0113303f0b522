/*
 * Shows a color choice as an AppKit view wrapping one themed button bound to a
 * ColorButtonViewModel. The constructor builds the button, subscribes to IsSelected (which sets
 * the border) and Color (which sets the focus color), and routes clicks to the SelectColor
 * command. Only after that does it call Invalidate on the view model. The button and every
 * subscription go into one CompositeDisposable, which Dispose releases after unhooking the click
 * handler.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Windows.Input;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.Dialogs.ColorPicker;

namespace SerialDecodingViews {
	public class ColorButtonView : NSView {
		/// <summary>
		/// Resolved once for the type and shared by every instance; it is used to marshal color
		/// updates to the main thread.
		/// </summary>
		private static readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
		private readonly ColorButtonViewModel _viewModel;
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		private ThemedButton3 _buttonView;
		
		public ColorButtonView(ColorButtonViewModel viewModel) {
			_viewModel = viewModel;

			InitializeView();
			InitializeDataBindings();
			InitializeCustomBindings();

			_viewModel.Invalidate();
		}

		private void InitializeView() {
			// The button has an empty title and is pinned below so it fills this view exactly.
			_buttonView = new ThemedButton3 {
				Spacing = 3,
				TranslatesAutoresizingMaskIntoConstraints = false,
				Title = "",
				IsCompact = false,
				TextPadding = ValueSource.c(14),
				TruncatesTail = false,
				LineBreakMode = NSLineBreakMode.TruncatingMiddle
			};

			AddSubview(_buttonView);
				
			// The first four constraints make the button match this view's center and size; the
			// last two cap this view at 100 by 100 points.
			AddConstraints(
				NSLayoutConstraint.Create(_buttonView, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this,
					NSLayoutAttribute.CenterX, 1f, 0f),
				
				NSLayoutConstraint.Create(_buttonView, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this,
					NSLayoutAttribute.CenterY, 1f, 0f),
				
				NSLayoutConstraint.Create(_buttonView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, this,
					NSLayoutAttribute.Height, 1f, 0f),

				NSLayoutConstraint.Create(_buttonView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, this,
					NSLayoutAttribute.Width, 1f, 0f),

				NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.LessThanOrEqual, 1f, 100),
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.LessThanOrEqual, 1f, 100)
			);

			// Because the button is owned by the disposables, disposing this view also disposes
			// the button.
			_disposables.Add(_buttonView);

			_buttonView.Title = "";
		}
		
		private void InitializeDataBindings() {
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsSelected, SelectStateChanged));
		}
		
		private void InitializeCustomBindings() {
			_buttonView.Clicked += SelectColorClicked;
			
			_disposables.Add(Disposable.Create(OnDispose));
			
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.Color, SetColorState));
		}

		private void SelectColorClicked(object sender, EventArgs eventArgs) => ((ICommand)this._viewModel.SelectColor).Execute((object) null);
		
		/// <inheritdoc />
		protected override void Dispose(bool disposing) {
			if (disposing) {
				_buttonView.Clicked -= SelectColorClicked;
				
				_disposables.Dispose();
			}
			
			base.Dispose(disposing);
		}

		void SelectStateChanged(bool isSelected) {
			_buttonView.Bordered = isSelected;
		}
		
		void SetColorState(Color color) {
			// Whichever thread raises the Color change, the CGColor is assigned on the main
			// thread.
			_synchronizer.InvokeOnMainThread(() => {
				_buttonView.FocusColor = ThemeColorExtensions.ToCGColorFromColor(color);
			});
		}
		
		void OnDispose() {
			_buttonView.Activated -= SelectColorClicked;
		}
	}
}
