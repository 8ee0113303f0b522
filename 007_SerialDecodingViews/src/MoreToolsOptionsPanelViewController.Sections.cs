using AppKit;
using Foundation;
using Velbebex.Helpers;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.OptionsPanel;
using System;
using System.Linq;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    /// <summary>
    /// Settings panel that lays the "more tools" entries out in two fixed-width columns inside a
    /// vertically scrolling area, with a localised label.
    /// </summary>
    public class MoreToolsOptionsPanelView : ThemedTextView
    {
        #region Fields

        /// <summary>
        /// The view model.
        /// </summary>
        private readonly MoreToolsOptionsPanelViewModel _viewModel;

        /// <summary>
        /// The disposables.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// The view locator.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MoreToolsOptionsPanelView"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public MoreToolsOptionsPanelView(MoreToolsOptionsPanelViewModel viewModel) : base()
        {
            this._viewModel = viewModel;

            // The item views are built before the label is localised and before the view model is
            // invalidated, so any state the view model pushes out finds its views already in
            // place.
            this.CreateViews();
            this.Localise();
            this._viewModel.Invalidate();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates the views.
        /// </summary>
        private void CreateViews()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            // Snapshot the items once so that the column split and the loop work on the same
            // count.
            var viewModels = this._viewModel.Items.ToArray();

            // view for holding all sub-views
            var container = new ResizableView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // add stackview for first column
            var innerContainerOne = new NSStackView()
            {
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Distribution = NSStackViewDistribution.Fill,
                Spacing = (nfloat)0,
                Alignment = NSLayoutAttribute.Left,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            container.AddSubview(innerContainerOne);

            // second stackview for second column
            var innerContainerTwo = new NSStackView()
            {
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Distribution = NSStackViewDistribution.Fill,
                Spacing = (nfloat)0,
                Alignment = NSLayoutAttribute.Right,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            container.AddSubview(innerContainerTwo);

            // The index counts every view model, including ones with no registered view, so a
            // skipped item still uses up its slot in the column split.
            for (uint i = 0; i < viewModels.Length; i++)
            {
                var viewModel = viewModels[i];

                // View models with no registered view type get no view and are left out of the
                // panel.
                if (this._viewLocator.IsRegistered(viewModel.GetType()))
                {
                    var moreToolsItemView = this._viewLocator.CreateView(viewModel.GetType(), viewModel) as NSView;
                    // Each item view is owned by this panel and is disposed along with it.
                    this._disposables.Add(moreToolsItemView);

                    // The first column takes ceil(n / 2) entries and the second column takes the
                    // rest. For example, 25 items gives ceil(12.5) = 13 in the first column and 12
                    // in the second, so the two columns stay balanced.
                    if (i < Math.Ceiling((double)viewModels.Length / 2))
                    {
                        // add items to first column
                        this.AddItemViewToStackView(moreToolsItemView, innerContainerOne);
                    }
                    else
                    {
                        // once first column filled, add items to second column
                        this.AddItemViewToStackView(moreToolsItemView, innerContainerTwo);
                    }
                }

            }

            // add layout constraints for the columns within the container
            container.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(innerContainerOne, NSLayoutAttribute.Top, NSLayoutRelation.Equal, container, NSLayoutAttribute.Top, 1, 20),
                NSLayoutConstraint.Create(innerContainerOne, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1, 9),
                NSLayoutConstraint.Create(innerContainerOne, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, container, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(innerContainerOne, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 150),
                NSLayoutConstraint.Create(innerContainerTwo, NSLayoutAttribute.Top, NSLayoutRelation.Equal, container, NSLayoutAttribute.Top, 1, 20),
                NSLayoutConstraint.Create(innerContainerTwo, NSLayoutAttribute.Left, NSLayoutRelation.Equal, innerContainerOne, NSLayoutAttribute.Right, 1, 20),
                NSLayoutConstraint.Create(innerContainerTwo, NSLayoutAttribute.Right, NSLayoutRelation.Equal, container, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(innerContainerTwo, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, container, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(innerContainerTwo, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 150)
            });

            // scroll view holding the container
            var scrollView = new ThemedScrollView()
            {
                Theme = ThemeArgs.OptionsPanelBackground,
                TranslatesAutoresizingMaskIntoConstraints = false,
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                AutohidesScrollers = false,
                DocumentView = container
            };

            // Only the scroll view is pinned to the content view. The container sits inside it as
            // the document view, so a tall list scrolls vertically and never scrolls horizontally.
            ContentView.AddSubview(scrollView);

            // add layout constraints for the scroll view
            this.ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Bottom, 1, 0),
            });
        }

        /// <summary>
        /// Adds the item view to stack view.
        /// </summary>
        /// <param name="moreToolsItemView">The more tools item view.</param>
        /// <param name="innerContainer">The inner container.</param>
        private void AddItemViewToStackView(NSView moreToolsItemView, NSStackView innerContainer)
        {
            // The item is pinned to both edges of its column, so every entry takes the column's
            // full 150-point width whatever the column's alignment.
            innerContainer.AddArrangedSubview(moreToolsItemView);
            innerContainer.AddConstraints(new[]
            {
                 NSLayoutConstraint.Create(moreToolsItemView, NSLayoutAttribute.Left,  NSLayoutRelation.Equal,
                    innerContainer, NSLayoutAttribute.Left, 1, 0),
                 NSLayoutConstraint.Create(moreToolsItemView, NSLayoutAttribute.Right,  NSLayoutRelation.Equal,
                    innerContainer, NSLayoutAttribute.Right, 1, 0),
            });
        }

        /// <summary>
        /// Localises this instance.
        /// </summary>
        private void Localise()
        {
            // The localisation binding is kept in the disposables so that it is released when the
            // panel is disposed.
            this._disposables.Add(this.Localize(() => this.TitleText, "Toolbars.MoreTools.Label"));
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Releases the unmanaged resources used by this object and optionally disposes the managed resources.
        /// </summary>
        /// <param name="disposing">Determines whether or not the object is disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed disposables, meaning the item views and the localisation binding, are
            // released only on an explicit dispose, not from the finaliser.
            if (disposing)
            {
                this._disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
