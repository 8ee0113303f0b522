/*
 * Builds a rulers options panel that shows two child views, a hide/show-all control and a phase
 * rulers view, stacked vertically inside a themed stack view. Both child views come from the view
 * locator, keyed by the runtime type of the matching sub-view-model. The stack is the document of
 * a vertically scrolling view that fills the panel's content view, and the panel title is bound to
 * a localized label. The constructor runs setup, then localization, then the view model's
 * Invalidate. Every created view and the title binding go into one CompositeDisposable, which is
 * released when the panel is disposed.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.OptionsPanel;


namespace SerialDecodingViews
{
    public class RulersOptionsPanel : ThemedTextView
    {
        /// <summary>
        /// Source of both child view models, assigned once before any setup runs.
        /// </summary>
        private readonly RulersOptionsPanelViewModel _viewModel;
        /// <summary>
        /// Field initializers run before the constructor body, so the locator is ready when
        /// SetupViews uses it.
        /// </summary>
        private readonly IViewLocator _viewLocator = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Collects each view and subscription made here so Dispose can release them together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private NSView _phaseRulersView;
        private NSView _rulersHideShowAllView;

        /// <summary>
        /// SetupViews reads _viewModel, so the assignment must come first; Invalidate is called
        /// only after the child views and the title binding exist.
        /// </summary>
        public RulersOptionsPanel(RulersOptionsPanelViewModel viewModel)
        {
            _viewModel = viewModel;
            SetupViews();
            Localize();
            _viewModel.Invalidate();
        }

        private void Localize()
        {
            // Adding the returned binding to _disposables ends the title binding when the panel is
            // disposed.
            _disposables.Add(this.Localize(() => TitleText, "Toolbars.Rulers.Label"));
        }

        private void SetupViews()
        {
            var margin= 0;
            // Vertical gap between the hide/show-all view and the phase rulers view.
            var padding = ConstantTable.a(19);

            //Create an inner view to hold button stack.
            var rootView = new ThemedStackView();
            rootView.Orientation = NSUserInterfaceLayoutOrientation.Vertical;
            _disposables.Add(rootView);

            // Create the "Hide/Show all rulers" button.
            _rulersHideShowAllView = _viewLocator.CreateView(_viewModel.RulersHideShowAllViewModel.GetType(), _viewModel.RulersHideShowAllViewModel) as NSView;
            rootView.AddArrangedSubview(_rulersHideShowAllView);
            _disposables.Add(_rulersHideShowAllView);

            // Create the phase ruler button
            _phaseRulersView = _viewLocator.CreateView(_viewModel.PhaseRulersViewModel.GetType(), _viewModel.PhaseRulersViewModel) as ResizableView;
            rootView.AddArrangedSubview(_phaseRulersView);
            _disposables.Add(_phaseRulersView);

            // The hide/show-all view sits 10 points below the stack's top, and the phase view sits
            // padding below it and is pinned to the stack's bottom, so the stack's height follows
            // its two children.
            rootView.AddConstraints (new [] {
                    NSLayoutConstraint.Create(_rulersHideShowAllView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, rootView, NSLayoutAttribute.Top, 1.0f, 10f),
                    NSLayoutConstraint.Create(_rulersHideShowAllView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, rootView, NSLayoutAttribute.Left, 1.0f, margin),
                    NSLayoutConstraint.Create(_rulersHideShowAllView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, rootView, NSLayoutAttribute.Right, (nfloat)ConstantTable.c(27), 0f),
                    NSLayoutConstraint.Create(_phaseRulersView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _rulersHideShowAllView, NSLayoutAttribute.Bottom, 1.0f, padding),
                    NSLayoutConstraint.Create(_phaseRulersView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, rootView, NSLayoutAttribute.Left, 1.0f, 0f),
                    NSLayoutConstraint.Create(_phaseRulersView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, rootView, NSLayoutAttribute.Right, 1.0f, 0f),
                    NSLayoutConstraint.Create(_phaseRulersView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, rootView, NSLayoutAttribute.Bottom, 1.0f, 0f),
                });

            //Create a scroll view that contains all of the toggle buttons.
            var scrollView = new ThemedScrollView { Theme = ThemeArgs.Default.ScrollViewContentThemeArgs, HasVerticalScroller = true, HasHorizontalScroller = false, AutohidesScrollers = true, DocumentView = rootView };
            // The scroll view turns autoresizing masks off, as its edges are pinned by
            // constraints.
            scrollView.TranslatesAutoresizingMaskIntoConstraints = false;
            // The scroll view must be a subview of ContentView before constraints can relate the
            // two.
            ContentView.AddSubview(scrollView);
            _disposables.Add(scrollView);

            // The scroll view fills ContentView on all four sides, and the stack's width follows
            // the scroll view's width less SpacingMetrics.Column1Offset.
            ContentView.AddConstraints (new [] { 
                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1.0f, 0f),
                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1.0f, 0f),
                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1.0f, 0f),
                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1.0f, 0f),
                    NSLayoutConstraint.Create(rootView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, scrollView, NSLayoutAttribute.Width, 1.0f, -SpacingMetrics.Column1Offset),
                });

            // Runs only after every constraint above has been added.
            ViewLayoutHelpers.LayoutSubviewsRecursively(scrollView);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Managed disposables are released only on an explicit dispose, while the base class
            // is called in both cases.
            if (disposing)
                _disposables.Dispose();

            base.Dispose(disposing);
        }
    }
}
