/*
 * Builds a DSP options tab. The view locator makes one NSView for the resolution-enhance view
 * model and one for the low-pass filter view model, and constraints stack them vertically. The
 * low-pass filter view sits on top and the resolution-enhance view is 20 points below it, each
 * inset 9 points from the left and 1 from the right. Both children are kept in a
 * CompositeDisposable that is disposed with the tab.
 */
namespace SerialDecodingViews
{
    using System.Reactive.Disposables;
    using AppKit;
    using Velbebex.ViewModels.ChannelOptions.Tabs;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.ViewLocation;

    public class ChannelOptionsDspTabView : NSView
    {
        private readonly CompositeDisposable disposables;

        public ChannelOptionsDspTabView(ChannelOptionsPanelDspTabViewModel viewModel)
        {
            this.disposables = new CompositeDisposable();

            var viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

            // Created first but placed second; the constraints, not the creation order, decide the
            // stacking.
            var viewA = viewLocator.CreateView(viewModel.ResEnhanceOptionViewModel.GetType(), viewModel.ResEnhanceOptionViewModel) as NSView;

            this.AddSubview(viewA);
            this.disposables.Add(viewA);
            // Turning off mask translation makes the explicit constraints below the only source of
            // this child's frame.
            viewA.TranslatesAutoresizingMaskIntoConstraints = false;

            NSView viewB = viewLocator.CreateView(viewModel.LowPassFilterOptionViewModel.GetType(), viewModel.LowPassFilterOptionViewModel) as NSView;

            this.AddSubview(viewB);
            this.disposables.Add(viewB);

            viewB.TranslatesAutoresizingMaskIntoConstraints = false;

            // The vertical chain runs from this view's top through both children to its bottom (5,
            // then a 20-point gap, then 0), so the tab's height is tied to the two children's
            // heights.
            this.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(viewB, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 5f),
                NSLayoutConstraint.Create(viewB, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9f),
                NSLayoutConstraint.Create(viewB, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, -1f),

                NSLayoutConstraint.Create(viewA, NSLayoutAttribute.Top, NSLayoutRelation.Equal, viewB, NSLayoutAttribute.Bottom, 1f, 20f),
                NSLayoutConstraint.Create(viewA, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9f),
                NSLayoutConstraint.Create(viewA, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, -1f),
                NSLayoutConstraint.Create(viewA, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f)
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
