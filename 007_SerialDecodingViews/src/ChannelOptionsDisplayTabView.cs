/*
 * Builds a channel options display tab. The view locator turns each child view model into an
 * NSView, which is added as a subview and pinned with constraints. When both the channel-name and
 * channel-colour view models exist, they share a top row split at the centre line and the
 * axis-scale view sits below them. Otherwise the axis-scale view starts at the top. Every created
 * child goes into one CompositeDisposable that is disposed with this view.
 */
namespace SerialDecodingViews
{
    using System.Reactive.Disposables;
    using AppKit;
    using Velbebex.ViewModels.ChannelOptions.Tabs;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.ViewLocation;

    public class ChannelOptionsDisplayTabView : NSView
    {
        private readonly ChannelOptionsPanelDisplayTabViewModel viewModel;

        /// <summary>
        /// Resolved from the default container while the field is initialised, so it is ready
        /// before the constructor body calls CreateView.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

        /// <summary>
        /// Collects each child view made in CreateView so that Dispose can release them together.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public ChannelOptionsDisplayTabView(ChannelOptionsPanelDisplayTabViewModel viewModel)
        {
            this.viewModel = viewModel;
            // Lets the parent place this tab with constraints instead of its autoresizing mask.
            this.TranslatesAutoresizingMaskIntoConstraints = false;

            this.CreateView();

            // Runs only after every child view has been created and added.
            this.viewModel.Invalidate();
        }

        private void CreateView()
        {
            // Stays null unless the top row is built; the axis-scale top constraint checks it to
            // choose its anchor.
            NSView nsViewB = null;

            if (this.viewModel.ChannelNameViewModel != null && this.viewModel.ChannelColourViewModel != null)
            {
                nsViewB = this.viewLocator.CreateView(this.viewModel.ChannelNameViewModel.GetType(), this.viewModel.ChannelNameViewModel) as NSView;

                this.disposables.Add(nsViewB);

                this.AddSubview(nsViewB);

                var nsViewA = this.viewLocator.CreateView(this.viewModel.ChannelColourViewModel.GetType(), this.viewModel.ChannelColourViewModel) as NSView;

                this.disposables.Add(nsViewA);

                this.AddSubview(nsViewA);

                // The name view takes the left half: 5 points from the top, 9 from the left edge,
                // and its right edge 4 points left of the centre line, which leaves an 8-point gap
                // to the colour view.
                this.AddConstraints(new[]
                                    {
                                        NSLayoutConstraint.Create(nsViewB, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 5f),
                                        NSLayoutConstraint.Create(nsViewB, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9f),
                                        NSLayoutConstraint.Create(nsViewB, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1f, -4f)
                                    });

                // The colour view takes the right half, from 4 points right of the centre line to
                // 1 point inside the right edge.
                this.AddConstraints(new[]
                                    {
                                        NSLayoutConstraint.Create(nsViewA, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 5f),
                                        NSLayoutConstraint.Create(nsViewA, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1f, 4f),
                                        NSLayoutConstraint.Create(nsViewA, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, -1f)
                                    });
            }

            var axisScaleDisplayControl = this.viewLocator.CreateView(this.viewModel.AxisScaleDisplayTabViewModel.GetType(), this.viewModel.AxisScaleDisplayTabViewModel) as NSView;

            this.disposables.Add(axisScaleDisplayControl);

            this.AddSubview(axisScaleDisplayControl);

            // Only the name view's bottom sets this position, 20 points below it, so the colour
            // view's height never moves the axis-scale view.
            this.AddConstraint(nsViewB != null
                                   ? NSLayoutConstraint.Create(axisScaleDisplayControl, NSLayoutAttribute.Top, NSLayoutRelation.Equal, nsViewB, NSLayoutAttribute.Bottom, 1f, 20f)
                                   : NSLayoutConstraint.Create(axisScaleDisplayControl, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 5f));

            // The axis-scale view spans the full width (9 points in from the left, 1 from the
            // right) and ends 1 point above the bottom.
            this.AddConstraints(new[]
                                {
                                    NSLayoutConstraint.Create(axisScaleDisplayControl, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9f),
                                    NSLayoutConstraint.Create(axisScaleDisplayControl, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, -1f),
                                    NSLayoutConstraint.Create(axisScaleDisplayControl, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, -1f)
                                });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Child views are released only on explicit disposal, not from a finalizer.
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
