/*
 * Builds a probes tab that stacks up to three child views, each created by the view locator from a
 * sub-view-model of the probes view model and placed with Auto Layout. The connect-probe view sits
 * at the top and the probe-option view sits beneath it. A manage-probes view fills the rest when
 * the locator returns one; otherwise the option view is pinned to the bottom. Child views go into
 * a composite disposable so they are disposed along with this view. A scroll method finds a
 * selected button and a selected child button among the subviews and scrolls a given scroll view
 * by an offset derived from their positions.
 */
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Helpers;
using Velbebex.ViewModels.ChannelOptions.Tabs;

namespace SerialDecodingViews
{
	public class ProbesTabView : NSView, IProbesView
	{
		#region Member Variables

		ChannelOptionsPanelProbesTabViewModel viewModel;

		readonly System.Reactive.Disposables.CompositeDisposable _subscriptions =
			new System.Reactive.Disposables.CompositeDisposable();
		
		#endregion
        
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="T:SerialDecodingViews.ProbesTabView"/> class.</summary>
		/// <param name="viewModel">View model.</param>
		public ProbesTabView(ChannelOptionsPanelProbesTabViewModel viewModel)
		{
			// Must be assigned before SetupView runs, because SetupView reads the sub-view-models
			// from it.
			this.viewModel = viewModel;
			this.SetupView();
		}

		#endregion

		#region Private Methods

		void SetupView()
		{
			// Resolves the view locator registered under this name in the default container.
			var viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

            // The locator is given the runtime type of the view model, so it picks the view by the
            // concrete type.
            var viewVelbebexConnectProbeTab = viewLocator.CreateView(this.viewModel.VelbebexConnectProbeViewModel.GetType(), this.viewModel.VelbebexConnectProbeViewModel) as NSView;

			var viewAddButtons = viewLocator.CreateView(this.viewModel.ProbeOptionViewModel.GetType(), this.viewModel.ProbeOptionViewModel) as NSView;

            _subscriptions.Add(viewVelbebexConnectProbeTab);
            _subscriptions.Add(viewAddButtons);

			this.AddSubview(viewVelbebexConnectProbeTab);
            this.AddSubview(viewAddButtons);

			// With mask translation off, only the constraints below position these views.
			viewVelbebexConnectProbeTab.TranslatesAutoresizingMaskIntoConstraints = false;
            viewAddButtons.TranslatesAutoresizingMaskIntoConstraints = false;

            // The connect view is flush with the top, inset 1 point left and right (right constant
            // -1); the option view starts 1 point below it and spans the full width.
            this.AddConstraints(new NSLayoutConstraint[]
            {
				NSLayoutConstraint.Create(viewVelbebexConnectProbeTab, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(viewVelbebexConnectProbeTab, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 1.0f),
                NSLayoutConstraint.Create(viewVelbebexConnectProbeTab, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, -1.0f),


                NSLayoutConstraint.Create(viewAddButtons, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, viewVelbebexConnectProbeTab, NSLayoutAttribute.Bottom, 1.0f, 1.0f),
				NSLayoutConstraint.Create(viewAddButtons, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(viewAddButtons, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f)
            });

			var viewManageProbesTab = viewLocator.CreateView(this.viewModel.ManageProbesViewModel.GetType(), this.viewModel.ManageProbesViewModel) as NSView;

            // The manage view is optional, so the bottom of the vertical chain depends on whether
            // it was created.
            if (viewManageProbesTab != null)
            {
            	_subscriptions.Add(viewManageProbesTab);
                viewManageProbesTab.TranslatesAutoresizingMaskIntoConstraints = false;
                this.AddSubview(viewManageProbesTab);
                // It starts 1 point below the option view, is inset 14 points on each side, ends 5
                // points above the bottom, and is kept at least 100 points tall.
                this.AddConstraints(new NSLayoutConstraint[]
				{
					NSLayoutConstraint.Create(viewManageProbesTab, NSLayoutAttribute.Top,
                        NSLayoutRelation.Equal, viewAddButtons, NSLayoutAttribute.Bottom, 1.0f, 1.0f),
					NSLayoutConstraint.Create(viewManageProbesTab, NSLayoutAttribute.Left,
						NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 14.0f),
					NSLayoutConstraint.Create(viewManageProbesTab, NSLayoutAttribute.Right,
						NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, -14.0f),
					NSLayoutConstraint.Create(viewManageProbesTab, NSLayoutAttribute.Bottom,
						NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, -5.0f),
					NSLayoutConstraint.Create(viewManageProbesTab, NSLayoutAttribute.Height,
						NSLayoutRelation.GreaterThanOrEqual, 1.0f, 100.0f)
                });
            }
            else
            {
                // Closes the vertical chain by pinning the option view's bottom 5 points above
                // this view's bottom.
                this.AddConstraints(new NSLayoutConstraint[]
				{
					NSLayoutConstraint.Create(viewAddButtons, NSLayoutAttribute.Bottom,
                        NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, -5.0f)
				});
            }
		}
		
		#endregion 

		protected override void Dispose(bool disposing)
		{
			// Child views are released through the composite only on explicit disposal, before the
			// base view is disposed.
			if (disposing)
			{
				_subscriptions.Dispose();
			}
			
			base.Dispose(disposing);
		}
        
        public void ScrollToProbeButton (ThemedScrollView view)
		{
            var buttons = SubviewCollector.CollectSubviews<NSButton> (this);
            // Takes the first ButtonItem marked selected, while the next line takes the last child
            // button with a selected theme.
            var button = (NSButton)buttons.OfType<ButtonItem> ().FirstOrDefault (x => x.IsSelected);
            NSButton velbebexConnectTab = buttons.OfType<ProbeChildButtonView> ().LastOrDefault (x => x.IsSelectedTheme);

            // With no selected button there is nothing to scroll to.
            if (button == null)
            {
                return;
            }

            if (velbebexConnectTab == null)
            {
                // Falls back to the selected button, so both positions come from the same control.
                velbebexConnectTab = button;
            }

            var buttonLocation = button?.ConvertPointToView(new CGPoint(0, 0), view);
            nfloat buttonY = buttonLocation?.Y ?? 0;
            
			var velbebexConnectLocation = velbebexConnectTab?.ConvertPointToView(new CGPoint(0, 0), view);
			// This is the child button's lower edge: for example, a y of 200 and a height of 30
			// give 230.
			var velbebexConnectY = (velbebexConnectLocation?.Y ?? 0) + (velbebexConnectTab?.Frame.Height ?? 0);

			// The helper combines both y values with the scroll view and tab heights, and its
			// result is truncated to an int.
			var offset = (int)CommonUiHelper.GetYOffsetScrollValueBetweenWidgets((double)buttonY, (double)velbebexConnectY, (double)view.Frame.Height, (double)Frame.Height);

            view.ContentView.ScrollToPoint (new CGPoint(0,offset));
			// Updates the scroll view's scrollers to match the clip view's new position.
			view.ReflectScrolledClipView (view.ContentView);
		}
	}
}
