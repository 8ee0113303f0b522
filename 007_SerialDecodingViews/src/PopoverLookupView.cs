/*
 * A button that opens a transient popover when clicked. The popover holds a view located for the
 * view model's lookup toggle, a header with a label and an info button, and two buttons that run
 * the view model's load-template and create-template commands. The constructor builds the
 * appearance and popover content, then wires the click and command bindings, and only then calls
 * Invalidate on the view model. Most created views, localizations and bindings, plus the
 * click-handler removal, go into one CompositeDisposable that Dispose releases once.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup;
using ObjCRuntime;

namespace SerialDecodingViews
{
	public class PopoverLookupView : ConstrainedButton
	{
		/// <summary>
		/// The order matters. SetupView creates _popover, _linkMenuButton and _createMenuButton,
		/// which SetupBindings uses. Calling the bindings first would pass null buttons and
		/// commands to BindCommand, and a click would reach a null popover.
		/// </summary>
		public PopoverLookupView(
			SerialDecodingLookupViewModel viewModel)
		{
			// The parent positions this button with Auto Layout constraints instead of
			// autoresizing masks.
			TranslatesAutoresizingMaskIntoConstraints = false;
			_viewModel = viewModel;

			SetupView();

			SetupBindings();

			_viewModel.Invalidate();
		}

		private void SetupView()
		{
			ImagePosition = NSCellImagePosition.ImageLeft;

			ImageSize = new CGSize(26f, 16f);

			IconName = "IconsImages.SerialDecoding_Link_104x64";

			NormalConstant = 6;

			// Localize returns a subscription, so it is kept in the composite to be released
			// together with the view.
			_compositeDisposable.Add(this.Localize("SerialDecoding.DataToText"));

			_viewController = new NSViewController();

			_compositeDisposable.Add(_viewController);

			// The content view is built before the popover exists. It depends only on _viewModel,
			// set in the constructor, and _viewLocator, set by a field initializer that runs
			// before the constructor body.
			_viewController.View = CreateContextHelpPopover();

			// With transient behavior, AppKit closes the popover when the user interacts outside
			// it.
			_popover = new NSPopover
			{
				Animates = true,
				Behavior = NSPopoverBehavior.Transient,
			};

			_compositeDisposable.Add(_popover);

			_popover.ContentViewController = _viewController;
		}

		private NSView CreateContextHelpPopover()
		{
			var mainView =
				new ThemedView
				{
					TranslatesAutoresizingMaskIntoConstraints = false,
					BackgroundTheme = ThemeArgs.Popover
				};

			_compositeDisposable.Add(mainView);

			// The locator is asked for a view that matches the runtime type of LookupItemToggle.
			// The `as` cast yields null if the result is not an NSView, and the constraints below
			// assume a real view.
			_lookupView = _viewLocator.CreateView(_viewModel.LookupItemToggle.GetType(), _viewModel.LookupItemToggle) as NSView;
			_compositeDisposable.Add(_lookupView);

			mainView.AddSubview(_lookupView);

			// The header is an empty container. Its height comes from the info button, whose top
			// and bottom are pinned to it. It is centered horizontally with at least 5 points of
			// margin on the left.
			var headerView =
				new NSView
				{
					TranslatesAutoresizingMaskIntoConstraints = false
				};

			mainView.AddSubview(headerView);

			// The label is aligned to the header's left edge, ends 10 points before the info
			// button, and is vertically centered in the header.
			var convertToAnalogLabel =
				ControlFactory
					.MakeLabel(_compositeDisposable, mainView, false);

			convertToAnalogLabel.TranslatesAutoresizingMaskIntoConstraints = false;

			_compositeDisposable.Add(convertToAnalogLabel.Localize("SerialDecoding.DataToText"));

			var iconsImageView =
				new InfoPopoverButton(
					"SerialDecoding.LookupContextHelpText",
					"IconsImages.General_InfoButton_alpha_40x40")
				{
					TranslatesAutoresizingMaskIntoConstraints = false
				};

			_compositeDisposable.Add(iconsImageView);

			mainView.AddSubview(iconsImageView);

			_linkMenuButton = ControlFactory.MakeButton(_compositeDisposable, mainView, 21, false);

			_compositeDisposable.Add(_linkMenuButton.Localize("Toolbars.OpenMenuLabel"));

			_createMenuButton = ControlFactory.MakeButton(_compositeDisposable, mainView, 21, false);

			_compositeDisposable.Add(_createMenuButton.Localize("SerialDecoding._linkMenuTemplate.Text"));

			// Vertically, the chain is: header 5 below the top, lookup 5 below the header, link
			// button 10 below the lookup, create button 5 below that, and the create button's
			// bottom 5 above the bottom. This makes the popover's height follow its content.
			// Horizontally, the lookup and both buttons are inset 5 on each side within a width of
			// 91 to 104. At 104 they are each 94 wide.
			mainView.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint
					.Create(
						_lookupView,
						NSLayoutAttribute.Top,
						NSLayoutRelation.Equal,
						headerView,
						NSLayoutAttribute.Bottom,
						multiplier: 1f,
						constant: 5),

				NSLayoutConstraint
					.Create(
						_lookupView,
						NSLayoutAttribute.Left,
						NSLayoutRelation.Equal,
						mainView,
						NSLayoutAttribute.Left,
						multiplier: 1f,
						constant: 5),

				NSLayoutConstraint
					.Create(
						_lookupView,
						NSLayoutAttribute.Right,
						NSLayoutRelation.Equal,
						mainView,
						NSLayoutAttribute.Right,
						multiplier: 1f,
						constant: -5),

				NSLayoutConstraint
					.Create(
						_linkMenuButton,
						NSLayoutAttribute.Top,
						NSLayoutRelation.Equal,
						_lookupView,
						NSLayoutAttribute.Bottom,
						multiplier: 1f,
						constant: 10),

				NSLayoutConstraint
					.Create(
						_linkMenuButton,
						NSLayoutAttribute.Left,
						NSLayoutRelation.Equal,
						mainView,
						NSLayoutAttribute.Left,
						multiplier: 1f,
						constant: 5),

				NSLayoutConstraint
					.Create(
						_linkMenuButton,
						NSLayoutAttribute.Right,
						NSLayoutRelation.Equal,
						mainView,
						NSLayoutAttribute.Right,
						multiplier: 1f,
						constant: -5),

				NSLayoutConstraint
					.Create(
						_createMenuButton,
						NSLayoutAttribute.Top,
						NSLayoutRelation.Equal,
						_linkMenuButton,
						NSLayoutAttribute.Bottom,
						multiplier: 1f,
						constant: 5),

				NSLayoutConstraint
					.Create(
						_createMenuButton,
						NSLayoutAttribute.Left,
						NSLayoutRelation.Equal,
						mainView,
						NSLayoutAttribute.Left,
						multiplier: 1f,
						constant: 5),

				NSLayoutConstraint
					.Create(
						_createMenuButton,
						NSLayoutAttribute.Right,
						NSLayoutRelation.Equal,
						mainView,
						NSLayoutAttribute.Right,
						multiplier: 1f,
						constant: -5),

				NSLayoutConstraint
					.Create(
						_createMenuButton,
						NSLayoutAttribute.Bottom,
						NSLayoutRelation.Equal,
						mainView,
						NSLayoutAttribute.Bottom,
						multiplier: 1f,
						constant: -5),

				NSLayoutConstraint
					.Create(
						headerView,
						NSLayoutAttribute.Top,
						NSLayoutRelation.Equal,
						mainView,
						NSLayoutAttribute.Top,
						multiplier: 1f,
						constant: 5),

				NSLayoutConstraint
					.Create(
						headerView,
						NSLayoutAttribute.CenterX,
						NSLayoutRelation.Equal,
						mainView,
						NSLayoutAttribute.CenterX,
						multiplier: 1f,
						constant: 0),

				NSLayoutConstraint
					.Create(
						headerView,
						NSLayoutAttribute.Left,
						NSLayoutRelation.GreaterThanOrEqual,
						mainView,
						NSLayoutAttribute.Left,
						multiplier: 1f,
						constant: 5),

				NSLayoutConstraint
					.Create(
						convertToAnalogLabel,
						NSLayoutAttribute.Left,
						NSLayoutRelation.Equal,
						headerView,
						NSLayoutAttribute.Left,
						multiplier: 1f,
						constant: 0),

				NSLayoutConstraint
					.Create(
						convertToAnalogLabel,
						NSLayoutAttribute.Right,
						NSLayoutRelation.Equal,
						iconsImageView,
						NSLayoutAttribute.Left,
						multiplier: 1f,
						constant: -10),

				NSLayoutConstraint
					.Create(
						convertToAnalogLabel,
						NSLayoutAttribute.CenterY,
						NSLayoutRelation.Equal,
						headerView,
						NSLayoutAttribute.CenterY,
						multiplier: 1f,
						constant: 0),

				NSLayoutConstraint
					.Create(
						iconsImageView,
						NSLayoutAttribute.Top,
						NSLayoutRelation.Equal,
						headerView,
						NSLayoutAttribute.Top,
						multiplier: 1f,
						constant: 0),

				NSLayoutConstraint
					.Create(
						iconsImageView,
						NSLayoutAttribute.Right,
						NSLayoutRelation.Equal,
						headerView,
						NSLayoutAttribute.Right,
						multiplier: 1f,
						constant: 0),

				NSLayoutConstraint
					.Create(
						iconsImageView,
						NSLayoutAttribute.Bottom,
						NSLayoutRelation.Equal,
						headerView,
						NSLayoutAttribute.Bottom,
						multiplier: 1f,
						constant: 0),

				NSLayoutConstraint
					.Create(
						mainView,
						NSLayoutAttribute.Width,
						NSLayoutRelation.GreaterThanOrEqual,
						multiplier: 1f,
						constant: 91),

				NSLayoutConstraint
					.Create(
						mainView,
						NSLayoutAttribute.Width,
						NSLayoutRelation.LessThanOrEqual,
						multiplier: 1f,
						constant: 104)
			});

			// This view becomes the controller's view and therefore the popover's content.
			return mainView;
		}

		private void SetupBindings()
		{
			// Clicking this button only opens the popover. The two inner buttons run the commands.
			Clicked += LinkMenuButtonView_Click;

			// The handler is detached when the composite is disposed, so the subscription does not
			// outlive the view.
			_compositeDisposable.Add(
				Disposable
					.Create(
						() => Clicked -= LinkMenuButtonView_Click));

			// Each BindCommand result is kept so the binding is removed on dispose.
			_compositeDisposable.Add(CommandBindingExtensions.BindCommand(_linkMenuButton, _viewModel.LoadTemplate));

			_compositeDisposable.Add(CommandBindingExtensions.BindCommand(_createMenuButton, _viewModel.CreateTemplate));
		}

		private void LinkMenuButtonView_Click(object sender, EventArgs e)
		{
			// The popover is anchored to the button's full bounds on the MinY edge.
			_popover.Show(Bounds, this, NSRectEdge.MinYEdge);
		}

		protected override void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls no-ops, so the composite and base.Dispose each
			// run only on the first call.
			if (!_disposed)
			{
				_compositeDisposable.Dispose();

				_disposed = true;

				base.Dispose(disposing);
			}
		}


		private NSPopover _popover;

		private NSViewController _viewController;

		private NSView _lookupView;
		private ThemedButton3 _linkMenuButton;
		private ThemedButton3 _createMenuButton;

		/// <summary>
		/// Owns the view's disposable resources, including the popover, the controller, subviews,
		/// localizations and bindings, so they are released in one Dispose call.
		/// </summary>
		private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
		private readonly SerialDecodingLookupViewModel _viewModel;
		/// <summary>
		/// Resolved from the IoC container by named instance while the object is being constructed.
		/// </summary>
		private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

		private bool _disposed = false;
	}
}
