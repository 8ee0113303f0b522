/*
 * Lays out one row for a pin in a group: a toggle view found through the view locator, then up and
 * down arrow buttons that run the view model's move commands. The layout is built first, then the
 * command bindings, and last the view model is invalidated. Static values set in the static
 * constructor give the button width and the icon inset. All created views and bindings go into one
 * disposable bag that Dispose releases.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.DigitalChannels.Groups;

namespace SerialDecodingViews
{
	public class GroupPinView : NSView
	{
		/// <summary>
		/// Subtracted from both the button width and the row height to size the arrow icon; the
		/// static constructor sets it to 10.
		/// </summary>
		private static nfloat buttonInset;

		private static nfloat buttonWidth;

		/// <summary>
		/// Resolved once for all instances in the static constructor.
		/// </summary>
		private static readonly IViewLocator viewLocator;

		private readonly GroupPinViewModel viewModel;

		private readonly CompositeDisposable disposables = new CompositeDisposable();

		private ThemedButton3 upButton;

		private ThemedButton3 downButton;

		public GroupPinView(GroupPinViewModel viewModel)
		{
			this.viewModel = viewModel;
			this.CreateLayout();
			this.CreateBindings();
			((ViewModelBase)this.viewModel).Invalidate();
		}

		private void CreateLayout()
		{
			this.TranslatesAutoresizingMaskIntoConstraints = false;
			NSView toggleView = this.CreateToggleView();
			// The image resource name goes in IconName; Title stays empty so only the icon shows.
			this.upButton = this.CreateArrowButton("IconsImages.MSO_UpArrow_Alpha_76x64");
			this.downButton = this.CreateArrowButton("IconsImages.MSO_DownArrow_Alpha_76x64");
			this.AddSubview(toggleView);
			this.AddSubview(this.upButton);
			this.AddSubview(this.downButton);
			// The row is a horizontal chain: the toggle is 80 wide at the left edge, then a
			// LeadingInset gap, the 16-wide up button, another gap, and the 16-wide down button
			// touching the right edge. This makes the view's width 112 plus twice LeadingInset.
			// The height is fixed at 22, and every subview spans it.
			this.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(toggleView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
				NSLayoutConstraint.Create(toggleView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
				NSLayoutConstraint.Create(toggleView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f),
				NSLayoutConstraint.Create(toggleView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 0f, 80f),
				NSLayoutConstraint.Create(this.upButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
				NSLayoutConstraint.Create(this.upButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, toggleView, NSLayoutAttribute.Right, 1f, SpacingMetrics.LeadingInset),
				NSLayoutConstraint.Create(this.upButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f),
				NSLayoutConstraint.Create(this.upButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, GroupPinView.buttonWidth),
				NSLayoutConstraint.Create(this.downButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
				NSLayoutConstraint.Create(this.downButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.upButton, NSLayoutAttribute.Right, 1f, SpacingMetrics.LeadingInset),
				NSLayoutConstraint.Create(this.downButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f),
				NSLayoutConstraint.Create(this.downButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
				NSLayoutConstraint.Create(this.downButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, GroupPinView.buttonWidth),
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 22f)
			});
		}

		private void CreateBindings()
		{
			this.disposables.Add(CommandBindingExtensions.BindCommand<ThemedButton3>(this.upButton, this.viewModel.MoveUpCommand));
			this.disposables.Add(CommandBindingExtensions.BindCommand<ThemedButton3>(this.downButton, this.viewModel.MoveDownCommand));
		}

		private NSView CreateToggleView()
		{
			// The locator must return an NSView for the toggle view model's runtime type;
			// otherwise the as-cast gives null and the next line throws.
			NSView nSView = GroupPinView.viewLocator.CreateView(this.viewModel.TogglePinViewModel.GetType(), new object[]
			{
				this.viewModel.TogglePinViewModel
			}) as NSView;
			nSView.TranslatesAutoresizingMaskIntoConstraints = false;
			this.disposables.Add(nSView);
			return nSView;
		}

		/// <summary>
		/// The icon size works out to (16 - 10) by (22 - 10), that is 6 by 12 points, which leaves
		/// the inset as padding inside the 16 by 22 button.
		/// </summary>
		private ThemedButton3 CreateArrowButton(string imageName)
		{
			ThemedButton3 button = new ThemedButton3
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				IconName = imageName,
				Title = "",
				ImageSize = new CGSize(GroupPinView.buttonWidth - GroupPinView.buttonInset, 22f - GroupPinView.buttonInset)
			};
			// Visibility comes from IncludedInGroup as read at creation; nothing in this class
			// updates it afterwards.
			button.Hidden = !this.viewModel.IncludedInGroup;
			this.disposables.Add(button);
			return button;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}

		static GroupPinView()
		{
			// Runs before the first instance is built, so CreateArrowButton and the width
			// constraints always see these values.
			GroupPinView.viewLocator = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
			GroupPinView.buttonInset = 10f;
			GroupPinView.buttonWidth = 16f;
		}
	}
}
