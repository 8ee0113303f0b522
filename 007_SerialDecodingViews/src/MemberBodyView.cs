/*
 * Hosts the view that the view locator creates for the view model's member content, and follows
 * two view-model flags. The visibility flag hides or shows this view, and when shown it re-adds
 * itself to its superview so it draws above its siblings. The fullscreen flag moves the content
 * view into its own window and later back here, saving and restoring the content constraints. The
 * isFullScreen field guards both moves, and disposal exits fullscreen before releasing the
 * bindings and the content.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Viewports;

namespace SerialDecodingViews
{
	public class MemberBodyView : NSView
	{
		private readonly MemberBodyViewModel viewModel;
		private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
		private readonly CompositeDisposable disposables = new CompositeDisposable();
		private NSView contentView;
		private bool isFullScreen;
		private NSLayoutConstraint[] detachedConstraints;
		private SearchWindow fullScreenWindow;
		private NSWindowController fullScreenWindowController;

		public MemberBodyView(MemberBodyViewModel memberBodyViewModel)
		{
			this.viewModel = memberBodyViewModel;
			viewModel.Invalidate();
			this.BindViewModel();
			this.CreateContent();
		}

		private void CreateContent()
		{
			// The located view is cast with as, so the content must be an NSView for the lines
			// after this to work.
			contentView = viewLocator.CreateView(viewModel.MemberContent.GetType(), viewModel.MemberContent) as NSView;
			contentView.TranslatesAutoresizingMaskIntoConstraints = false;
			disposables.Add(contentView);
			AddSubview(contentView);
			// The four edge constraints make the content fill this view. The last two hold the
			// content at least 220 high and 180 wide, so this view can't shrink below that.
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Height, NSLayoutRelation.GreaterThanOrEqual, 1, 220),
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, 1, 180)
			});
		}

		private void BindViewModel()
		{
			disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsVisible, this.OnIsVisibleChanged));
			disposables.Add(viewModel.AttachMethodUp(() => viewModel.ShouldFullscreen, this.OnShouldFullscreenChanged));
		}

		private void OnIsVisibleChanged(bool isVisible)
		{
			Hidden = isVisible == false;
			if (!isVisible)
				return;
			BringToFront();
		}

		private void EnterFullScreen()
		{
			if (isFullScreen) return;
			isFullScreen = true;
			// These are the six constraints from CreateContent, since each names contentView as
			// one of its items. They are kept so ExitFullScreen can re-add the same objects.
			detachedConstraints = Constraints.Where(IsContentConstraint).ToArray();
			// The screen is read while contentView is still in its original window, before it
			// moves to the new one.
			CGRect screenFrame = contentView.Window.Screen.Frame;
			RemoveConstraints(detachedConstraints);
			fullScreenWindow = new SearchWindow();
			fullScreenWindow.Delegate = new MainWindowDelegate(fullScreenWindow);
			this.fullScreenWindowController = new NSWindowController(fullScreenWindow)
			{
				Window = fullScreenWindow
			};
			fullScreenWindow.ContentView.AddSubview(contentView);
			fullScreenWindow.ContentView.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, fullScreenWindow.ContentView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, fullScreenWindow.ContentView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, fullScreenWindow.ContentView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, fullScreenWindow.ContentView, NSLayoutAttribute.Bottom, 1, 0)
			});
			// The window is allowed into fullscreen, sized to the screen and shown, and only then
			// toggled into fullscreen.
			fullScreenWindow.CollectionBehavior = NSWindowCollectionBehavior.FullScreenPrimary;
			fullScreenWindow.SetFrameOrigin(screenFrame.Location);
			fullScreenWindow.SetFrame(screenFrame, true);
			fullScreenWindowController.ShowWindow(fullScreenWindow);
			fullScreenWindow.ToggleFullScreen(fullScreenWindow);
		}

		private void ExitFullScreen()
		{
			if (isFullScreen == false) return;
			isFullScreen = false;
			// Adding contentView here takes it out of the fullscreen window's content view, which
			// drops the constraints made there. Then the saved ones are restored.
			AddSubview(contentView);
			AddConstraints(detachedConstraints);
			detachedConstraints = null;
			// The window is closed before it and its controller are disposed and cleared, so a
			// later EnterFullScreen builds new ones.
			this.fullScreenWindowController.Close();
			fullScreenWindow.Dispose();
			fullScreenWindow = null;
			fullScreenWindowController.Dispose();
			this.fullScreenWindowController = null;
		}

		private void OnShouldFullscreenChanged(bool shouldFullscreen)
		{
			if (shouldFullscreen)
			{
				this.EnterFullScreen();
			}
			else
			{
				this.ExitFullScreen();
			}
		}

		private void BringToFront()
		{
			NSView superview = Superview;
			if (superview == null)
				return;
			// The superview's constraints that name this view are saved first, because removing
			// this view discards them. Re-adding the view puts it last among the subviews, which
			// draws it on top.
			var nsLayoutConstraintArray = superview.Constraints.Where(IsOwnConstraint).ToArray();
			superview.RemoveConstraints(nsLayoutConstraintArray);
			RemoveFromSuperviewWithoutNeedingDisplay();
			superview.AddSubview(this);
			superview.AddConstraints(nsLayoutConstraintArray);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Leaving fullscreen first brings contentView back here before the disposables
				// dispose it.
				this.ExitFullScreen();
				disposables.Dispose();
			}
			base.Dispose(disposing);
		}

		private bool IsContentConstraint(NSLayoutConstraint nsLayoutConstraint)
		{
			// Returns true when contentView is either item of the constraint.
			if (nsLayoutConstraint.FirstItem != contentView)
				return nsLayoutConstraint.SecondItem == contentView;
			return true;
		}

		private bool IsOwnConstraint(NSLayoutConstraint nsLayoutConstraint)
		{
			if (nsLayoutConstraint.FirstItem != this)
				return nsLayoutConstraint.SecondItem == this;
			return true;
		}
	}
}
