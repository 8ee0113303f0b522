/*
 * Shows a label above a colour well that edits the Colour value of a ChannelColourViewModel, laid
 * out with Auto Layout. The constructor creates the controls, constrains them, localizes the label
 * and then invalidates the view model. Bindings and subscriptions collect in one
 * CompositeDisposable, which is released when the view is disposed.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.ChannelOptions;

namespace SerialDecodingViews
	{
	public class ChannelColourView : NSView
		{
		private readonly ChannelColourViewModel viewModel;
		private ThemedTextField2 colourLabel;
		private ColorPickerView<ChannelColourViewModel> colourPicker;
		/// <summary>
		/// Holds the label, the colour well's bindings and the localization subscription so one
		/// Dispose call releases them all.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable ();
		
		
		public ChannelColourView (ChannelColourViewModel viewModel)
			{
			this.viewModel = viewModel;
			// Controls must exist before AddLayoutConstraints references them, so this order
			// matters.
			CreateControls ();
			AddLayoutConstraints ();
			LocalizeControls ();
			((ViewModelBase)this.viewModel).Invalidate ();
			}
		
		void CreateControls ()
			{
			// Lets a parent position this view through constraints instead of an autoresizing
			// mask.
			TranslatesAutoresizingMaskIntoConstraints = false;
			colourLabel = new ThemedTextField2 () {
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFont
				};
			disposables.Add (colourLabel);
			// The colour well is bound to vm.Colour and adds its own subscriptions to disposables.
			colourPicker = ControlFactory.MakeColorWell<ChannelColourViewModel> (viewModel, vm => vm.Colour, disposables, this);
			AddSubview (colourLabel);
			AddSubview (colourPicker);
			}
		
		void AddLayoutConstraints ()
			{
			// Stacks the label above the colour well with a 5-point gap; the well is 23 points
			// high and pinned to this view's bottom.
			AddConstraints (new NSLayoutConstraint[] {
				NSLayoutConstraint.Create (colourLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create (colourLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create (colourLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create (colourLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ValueSource.a (19)),
				NSLayoutConstraint.Create (colourPicker, NSLayoutAttribute.Top, NSLayoutRelation.Equal, colourLabel, NSLayoutAttribute.Bottom, 1, 5),
				NSLayoutConstraint.Create (colourPicker, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create (colourPicker, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create (colourPicker, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create (colourPicker, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 23)
				});
			}
		
		void LocalizeControls ()
			{
			disposables.Add (colourLabel.Localize ("CommonTerms.Colour"));
			}
		
		protected override void Dispose (bool disposing)
			{
			// Managed resources are released only on explicit disposal, not on the finalizer path.
			if (disposing) {
				disposables.Dispose ();
				}
			base.Dispose (disposing);
			}
		}
	}
