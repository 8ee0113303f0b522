/*
 * Builds a horizontal toolbar tray from a view model's toolbar collection and keeps it in step
 * with that collection. The constructor lays out a stack view and asks a view locator for one view
 * per toolbar view model. A single logo view sits at the right edge, and the stack ends at the
 * logo's left edge. When the collection changes, every arranged view is torn down and rebuilt,
 * while the logo view stays. Created views are tracked in a composite disposable, so disposing the
 * tray releases them along with the collection subscription.
 */
using System;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.FeatureFlagging;
using Velbebex.ViewModels.Toolbars;

namespace SerialDecodingViews
{
    public class ToolbarTrayView : NSView
    {
        private readonly ToolbarTrayViewModel toolbarTrayViewModel;
        /// <summary>
        /// Holds each view this tray created and still owns. A view is removed from it before being
        /// disposed early, so it is not disposed twice.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Holds the first logo view found. It is never replaced, even across rebuilds.
        /// </summary>
        private NotificationLogoToolbarView logoView;
        private NSStackView stackView;

        public ToolbarTrayView(ToolbarTrayViewModel toolbarTrayViewModel)
        {
            this.toolbarTrayViewModel = toolbarTrayViewModel;
            // Layout comes before subscribing, so a collection change can only arrive once the
            // stack view exists.
            this.CreateLayout();
            ((ViewModelBase)this.toolbarTrayViewModel).Invalidate();
            this.SubscribeToToolbars();
        }

        private void CreateLayout()
        {
            this.stackView = new NSStackView()
            {
                Orientation = NSUserInterfaceLayoutOrientation.Horizontal,
                Distribution = NSStackViewDistribution.Fill,
                Alignment = NSLayoutAttribute.Top,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Spacing = (nfloat)10f,
                HasEqualSpacing = true
            };
            this.AddSubview((NSView)this.stackView);
            // This must run before the constraints below, because they refer to logoView, which is
            // only assigned while the toolbar views are created.
            this.CreateToolbarViews();
            // The stack fills the tray's left, top and bottom, and its right edge meets the logo
            // view's left edge. The logo is pinned to the tray's top, right and bottom, so the
            // stack takes the width the logo leaves.
            this.AddConstraints(new NSLayoutConstraint[7]
            {
                NSLayoutConstraint.Create((NSObject) this.stackView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, (NSObject) this, NSLayoutAttribute.Top, (nfloat) 1f, (nfloat) 0.0f),
                NSLayoutConstraint.Create((NSObject) this.stackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, (NSObject) this, NSLayoutAttribute.Left, (nfloat) 1f, (nfloat) 0.0f),
                NSLayoutConstraint.Create((NSObject) this.stackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, (NSObject) this.logoView, NSLayoutAttribute.Left, (nfloat) 1f, (nfloat) 0.0f),
                NSLayoutConstraint.Create((NSObject) this.stackView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, (NSObject) this, NSLayoutAttribute.Bottom, (nfloat) 1f, (nfloat) 0.0f),
                NSLayoutConstraint.Create((NSObject) this.logoView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, (NSObject) this, NSLayoutAttribute.Top, (nfloat) 1f, (nfloat) 0.0f),
                NSLayoutConstraint.Create((NSObject) this.logoView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, (NSObject) this, NSLayoutAttribute.Right, (nfloat) 1f, (nfloat) 0.0f),
                NSLayoutConstraint.Create((NSObject) this.logoView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, (NSObject) this, NSLayoutAttribute.Bottom, (nfloat) 1f, (nfloat) 0.0f)
            });
        }

        private void SubscribeToToolbars() => this.toolbarTrayViewModel.Toolbars.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnToolbarsChanged);

        private void CreateToolbarViews()
        {
            foreach (ViewModelBase current in this.toolbarTrayViewModel.Toolbars)
            {
                // The view is chosen by the view model's runtime type, and the view model itself
                // is passed as the single creation argument.
                NSView nsView = this.viewLocator.CreateView(((object)current).GetType(), new object[1]
                {
                    current
                }) as NSView;
                if (nsView is NotificationLogoToolbarView)
                {
                    // Only one logo view is kept. Any later one, including those made during a
                    // rebuild, is disposed at once and not tracked.
                    if (this.logoView != null)
                    {
                        nsView.Dispose();
                        continue;
                    }
                    this.logoView = nsView as NotificationLogoToolbarView;
                    this.AddSubview((NSView)this.logoView);
                }
                else
                {
                    this.stackView.AddArrangedSubview(nsView);
                    // Each ordinary toolbar view is fixed at 28 high and tied to the stack's
                    // bottom, although the stack aligns its views to the top.
                    this.stackView.AddConstraint(NSLayoutConstraint.Create((NSObject)nsView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1f, (nfloat)28f));
                    this.stackView.AddConstraint(NSLayoutConstraint.Create((NSObject)nsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, (NSObject)this.stackView, NSLayoutAttribute.Bottom, (nfloat)1f, (nfloat)0.0f));
                }
                this.disposables.Add((IDisposable)nsView);
            }

            // The crash-generator view is only added when that feature flag is on. It gets a
            // bottom constraint but no fixed height.
            if (!FeatureFlag.IsEnabled("DebugCrashGenerator", false))
                return;
            CrashToolbarView crashView = new CrashToolbarView();
            this.stackView.AddArrangedSubview((NSView)crashView);
            this.stackView.AddConstraint(NSLayoutConstraint.Create((NSObject)crashView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, (NSObject)this.stackView, NSLayoutAttribute.Bottom, (nfloat)1f, (nfloat)0.0f));
            this.disposables.Add((IDisposable)crashView);
        }

        private void OnToolbarsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The arranged views are read once into an array before any are removed. Because the
            // crash view is arranged too, it is rebuilt along with the toolbars.
            NSView[] arrangedSubviews = this.stackView.ArrangedSubviews;
            for (int index = 0; index < arrangedSubviews.Length; ++index)
            {
                NSView nsView = arrangedSubviews[index];
                nsView.RemoveFromSuperview();
                // Dropping the view from the composite first keeps the composite's later Dispose
                // from disposing it a second time.
                if (this.disposables.Contains((IDisposable)nsView))
                    this.disposables.Remove((IDisposable)nsView);
                nsView.Dispose();
            }
            // Rebuilds from the whole current collection, whatever kind of change was raised. The
            // logo view is not an arranged view, so it is left in place.
            this.CreateToolbarViews();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate over the same method and instance compares equal to the one added
                // earlier, so this detaches the handler attached in the constructor.
                this.toolbarTrayViewModel.Toolbars.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnToolbarsChanged);
                this.disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
