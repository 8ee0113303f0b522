/*
 * Hosts the view for a channel options view model. On construction it resolves a view locator from
 * the IoC container and asks it for a view matching the child ChannelGroupViewModel. It embeds
 * that view edge to edge and only then invalidates the view model. The child view is held in a
 * CompositeDisposable, so disposing this view also disposes it.
 */
namespace SerialDecodingViews
{
    using AppKit;
    using Foundation;
    using Velbebex.MVVM.Cocoa;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.ViewLocation;
    using Velbebex.ViewModels;
    using Velbebex.ViewModels.ChannelOptions;
    using System.Reactive.Disposables;

    public class ChannelOptionsView : NSView
    {
        /// <summary>
        /// Resolved once in the constructor, by name, and used only in AttachControls to build the
        /// child view.
        /// </summary>
        private IViewLocator _viewLocator;
        private ChannelOptionsViewModel _viewModel;
        /// <summary>
        /// Owns the child view once BindControls has run; it is released only on a disposing
        /// Dispose call.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private ChannelGroupView _channelGroupView;

        public ChannelOptionsView(ChannelOptionsViewModel viewModel)
        {
            _viewModel = viewModel;
            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
            AttachControls();
            BindControls();
            // Runs last, after the child view has been created, constrained and registered for
            // disposal.
            _viewModel.Invalidate();
        }

        private void AttachControls()
        {
            AutoresizingMask = NSViewResizingMask.WidthSizable;

            if (_viewModel.ChannelGroupViewModel != null)
            {
                // The view is looked up by the child view model's runtime type, and the cast makes
                // any other view type come back as null.
                _channelGroupView = _viewLocator.CreateView(_viewModel.ChannelGroupViewModel.GetType(), _viewModel.ChannelGroupViewModel) as ChannelGroupView;
                AddSubview(_channelGroupView);
            }

            TranslatesAutoresizingMaskIntoConstraints = false;

            // At this point the only subview can be the channel group view, if one was made;
            // turning off translation lets the explicit edge constraints below govern it.
            foreach (var view in this.Subviews)
            {
                view.TranslatesAutoresizingMaskIntoConstraints = false;
            }

            if (_channelGroupView != null)
            {
                // With all four edges pinned at zero offset, this view and the child view share
                // one frame; without a child view this view gets no constraints from here.
                AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(
                        _channelGroupView, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                        this, NSLayoutAttribute.Top, 1, 0),

                    NSLayoutConstraint.Create(
                        _channelGroupView, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                        this, NSLayoutAttribute.Left, 1, 0),

                    NSLayoutConstraint.Create(
                        _channelGroupView, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                        this, NSLayoutAttribute.Right, 1, 0),

                    NSLayoutConstraint.Create(
                        _channelGroupView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                        this, NSLayoutAttribute.Bottom, 1, 0)
                });
            }
        }

        private void BindControls()
        {
            if (_channelGroupView != null)
            {
                // Lets Dispose dispose the child view together with this view.
                _disposables.Add(_channelGroupView);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
