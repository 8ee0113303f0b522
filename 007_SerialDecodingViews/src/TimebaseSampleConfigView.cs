/*
 * Builds the sampling settings pane as a vertical stack. A hand-built samples row goes on top,
 * followed by the views the view locator makes for three child view models of the one it is given.
 * Each sub-view, localisation binding and command binding goes into one CompositeDisposable, which
 * Dispose releases before the base view. The view model is invalidated only after every part has
 * been added.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Timebase;

namespace SerialDecodingViews
{
    /// <summary>
    /// The sampling tab: the number of samples with its step buttons, then the streaming
    /// transition, the spectrum's bins and its window function, stacked.
    /// </summary>
    public class TimebaseSampleConfigView : NSStackView
    {
        private readonly TimebaseSampleConfigViewModel _viewModel;
        /// <summary>
        /// Resolved once per view from the shared container; AddLocatedView uses it to turn child
        /// view models into views.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Owns the sub-views, localisation bindings and command bindings made here, so they are
        /// all released together in Dispose.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public TimebaseSampleConfigView(TimebaseSampleConfigViewModel viewModel)
        {
            _viewModel = viewModel;
            // Children run top to bottom, pinned to the left edge, with the trailing-inset metric
            // between them.
            Orientation = NSUserInterfaceLayoutOrientation.Vertical;
            Spacing = SpacingMetrics.TrailingInset;
            Distribution = NSStackViewDistribution.Fill;
            Alignment = NSLayoutAttribute.Left;
            TranslatesAutoresizingMaskIntoConstraints = false;

            // The samples row is added first, so it sits above the located views, which follow in
            // the order they are added.
            AddArrangedSubview(CreateSamplesView());
            AddLocatedView(_viewModel.StreamingTransitionVM);
            AddLocatedView(_viewModel.SpectrumBinsNumberOptionVM);
            AddLocatedView(_viewModel.SpectrumWindowFunctionOptionVM);
            // Runs only after every sub-view and binding exists.
            _viewModel.Invalidate();
        }

        private NSView CreateSamplesView()
        {
            var view = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
            // Caption of the row: read-only, borderless and drawn without background, so it shows
            // as plain text.
            var label = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left
            };
            // Shows the sample count, centred.
            var value = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center
            };
            // Puts the count field, inside a container view, together with Left and Right buttons
            // that step the count; ButtonWidth sets those buttons to 20.
            var stepper = new ScrollButtons(new ConstrainedContainerView(value) { TranslatesAutoresizingMaskIntoConstraints = false }, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = 20
            };
            stepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            stepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            _disposables.Add(label);
            _disposables.Add(value);
            _disposables.Add(stepper);

            _disposables.Add(label.Localize("PropertiesSheet.NumSamplesLabel"));
            // The count field's text follows the view model's Samples, written through the
            // engineering-number formatter.
            _disposables.Add(value.Localize(() => value.StringValue, _viewModel, new Expression<Func<object>>[] { () => _viewModel.Samples }, ValueConverters.FormatEngineeringNumber));
            // Right steps to the next sample count and left to the previous one.
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(stepper.RightButton, _viewModel.NextSamples));
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(stepper.LeftButton, _viewModel.PreviousSamples));

            view.AddSubview(label);
            view.AddSubview(stepper);
            // Vertical chain: 10 above the caption, a caption 19 high, a gap of 5, then a stepper
            // 22 high flush with the bottom, so the row comes to 10 + 19 + 5 + 22 = 56 high; both
            // items sit 9 in from the left, and the stepper is 100 wide.
            view.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view, NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, view, NSLayoutAttribute.Left, 1, 9),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),
                NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, view, NSLayoutAttribute.Left, 1, 9),
                NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, view, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 100)
            });
            return view;
        }

        /// <summary>
        /// A view model with no registered view leaves no gap in the stack.
        /// </summary>
        private void AddLocatedView(object viewModel)
        {
            // The pattern test fails both for null and for any result that is not an NSView, so
            // such a view model adds nothing.
            if (_viewLocator.CreateView(viewModel.GetType(), viewModel) is NSView view)
            {
                view.TranslatesAutoresizingMaskIntoConstraints = false;
                // Collected so the located view is released together with this one.
                _disposables.Add(view);
                AddArrangedSubview(view);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes every sub-view and binding collected above before the base view tears down.
            if (disposing)
                _disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
