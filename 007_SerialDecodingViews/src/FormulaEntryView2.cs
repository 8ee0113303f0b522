/*
 * Builds a composite NSView that hosts two child views, both created by a view locator from the
 * formula view model's sub-view-models, and lays them out side by side with Auto Layout. The
 * constructor invalidates the view model and then builds the children. The children are held in a
 * CompositeDisposable, so disposing this view disposes them as well.
 */
using AppKit;
using Foundation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.MathsChannels.ValidatingTabs;

namespace SerialDecodingViews
{
    using System.Reactive.Disposables;

    public class FormulaEntryView2 : NSView
    {
        private readonly CompositeDisposable disposable = new CompositeDisposable();
        private readonly MathsChannelFormulaViewModel viewModel;
        /// <summary>
        /// Field initializers run before the constructor body, so the locator is already resolved
        /// when Initialise uses it.
        /// </summary>
        private IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        public FormulaEntryView2(MathsChannelFormulaViewModel viewModel)
        {
            this.viewModel = viewModel;

            this.viewModel.Invalidate();
            // Runs after Invalidate, so the child views are created only once that call returns.
            Initialise();
        }

        private void Initialise()
        {
            var sectionsView = viewLocator.CreateView(this.viewModel.InsertFormulaItemSectionsViewModel.GetType(), this.viewModel.InsertFormulaItemSectionsViewModel) as InsertItemsView;
            var rendererView = viewLocator.CreateView(this.viewModel.MathsFormulaEntryViewModel.GetType(), this.viewModel.MathsFormulaEntryViewModel) as FormulaEntryView;

            AddSubview(sectionsView);
            AddSubview(rendererView);

            // Adding the children to the composite ties their lifetime to this view's Dispose.
            disposable.Add(sectionsView);
            disposable.Add(rendererView);

            var subviews = Subviews;
            // Autoresizing masks must be turned off, or AppKit generates its own constraints that
            // clash with the explicit ones below.
            for (var i = 0; i < subviews.Length; i += 1)
            {
                subviews[i].TranslatesAutoresizingMaskIntoConstraints = false;
            }

            // The view is at least 120 points tall, and the renderer is inset 14 from the right,
            // 13 from the bottom and 121 from the top. The sections view fills from the left and
            // top edges to 14 points left of the renderer and shares its bottom edge.
            this.AddConstraints(new[]
                                    {
                                        NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.GreaterThanOrEqual, 0, 120),
                                        NSLayoutConstraint.Create(rendererView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -14),
                                        NSLayoutConstraint.Create(rendererView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, -13),
                                        NSLayoutConstraint.Create(rendererView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 121),
                                        NSLayoutConstraint.Create(sectionsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, rendererView, NSLayoutAttribute.Left, 1, -14),
                                        NSLayoutConstraint.Create(sectionsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, rendererView, NSLayoutAttribute.Bottom, 1, 0),
                                        NSLayoutConstraint.Create(sectionsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                                        NSLayoutConstraint.Create(sectionsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0)
                                    });
        }

        protected override void Dispose(bool disposing)
        {
            // Child views are disposed only on an explicit Dispose, not on the finalizer path.
            if (disposing)
            {
                disposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
