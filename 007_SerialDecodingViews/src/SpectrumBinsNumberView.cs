/*
 * Builds an options panel that shows a caption above a number taken from
 * SpectrumBinsNumberOptionViewModel, with a left button and a right button on either side of the
 * number that run the view model's decrease and increase commands. InitialiseBins creates the
 * subviews, lays them out with Auto Layout constraints, and wires the view model to the controls.
 * The displayed number is refreshed through a binding on BinsNumber. Every subview, the
 * localization subscription, the binding and both command bindings are collected in one
 * CompositeDisposable, which is released when the view is disposed.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Timebase.Options;

namespace SerialDecodingViews
{
    internal sealed class SpectrumBinsNumberView : NSView
    {
        /// <summary>
        /// The view model is stored before InitialiseBins runs because the bindings made there read
        /// it. Invalidate is called only after those bindings exist, so anything it reports has a
        /// subscriber to reach.
        /// </summary>
        public SpectrumBinsNumberView(SpectrumBinsNumberOptionViewModel viewModel)
        {
            _viewModel = viewModel;
            InitialiseBins();
            _viewModel.Invalidate();
        }

        private void InitialiseBins()
        {
            // Caption field: it is not editable and has no bezel, border or background, so it
            // reads as plain left-aligned text rather than an input box.
            _binsNumberLabel = new ThemedTextField2
            {
                PlaceholderString = "Number of bins",
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left
            };

            // The disposable returned by Localize is kept so the localization ends together with
            // the view.
            Disposables.Add(_binsNumberLabel.Localize("Spectrum.NumberOfBins"));
            Disposables.Add(_binsNumberLabel);
            AddSubview(_binsNumberLabel);

            // Field that shows the bins number, styled the same way as the caption, so it is
            // display-only.
            _binsNumber = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left
            };

            Disposables.Add(_binsNumber);

            // Wrapper view for the number. The two inequality constraints keep the field inside
            // the wrapper's left and right edges, and the two centre constraints keep it centred
            // both ways, so its width follows its own content rather than the wrapper's.
            var view = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            view.AddSubview(_binsNumber);
            view.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(
                    _binsNumber, NSLayoutAttribute.Left,
                    NSLayoutRelation.GreaterThanOrEqual,
                    view, NSLayoutAttribute.Left,
                    1, 0),
                NSLayoutConstraint.Create(
                    _binsNumber, NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual,
                    view, NSLayoutAttribute.Right,
                    1, 0),
                NSLayoutConstraint.Create(
                    _binsNumber, NSLayoutAttribute.CenterX,
                    NSLayoutRelation.Equal,
                    view, NSLayoutAttribute.CenterX,
                    1, 0),
                NSLayoutConstraint.Create(
                    _binsNumber, NSLayoutAttribute.CenterY,
                    NSLayoutRelation.Equal,
                    view, NSLayoutAttribute.CenterY,
                    1, 0)
            });

            // ScrollButtons takes the wrapper and places a 20-point button on each side of it;
            // both buttons are given a square bezel below.
            _control = new ScrollButtons(view, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = 20
            };
            _control.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _control.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

            Disposables.Add(_control);
            AddSubview(_control);

            // The caption is pinned to the top, left and right edges at a fixed height of 19. The
            // buttons row starts 5 below the caption, fills the width and is pinned to the bottom
            // at a height of 20, so this view's height resolves to 19 + 5 + 20 = 44.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(
                    _binsNumberLabel, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Left,
                    1, 0),
                NSLayoutConstraint.Create(
                    _binsNumberLabel, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Top,
                    1, 0),
                NSLayoutConstraint.Create(
                    _binsNumberLabel, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Right,
                    1, 0),
                NSLayoutConstraint.Create(
                    _binsNumberLabel, NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    1, 19),
                NSLayoutConstraint.Create(
                    _control, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Left,
                    1, 0),
                NSLayoutConstraint.Create(
                    _control, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    _binsNumberLabel, NSLayoutAttribute.Bottom,
                    1, 5),
                NSLayoutConstraint.Create(
                    _control, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Right,
                    1, 0),
                NSLayoutConstraint.Create(
                    _control, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Bottom,
                    1, 0),
                NSLayoutConstraint.Create(
                    _control, NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    1, 20)
            });

            // Rewrites the number field from BinsNumber whenever the view model reports a change;
            // the returned disposable ends the subscription.
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.BinsNumber,
                (binsNumber) => _binsNumber.StringValue = binsNumber.ToString()));
            // Writes the current value once directly, so the field shows a number even before any
            // change is reported.
            _binsNumber.StringValue = _viewModel.BinsNumber.ToString();

            // The left button runs DecreaseCommand and the right button runs IncreaseCommand; both
            // bindings are kept for disposal.
            Disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_control.LeftButton, _viewModel.DecreaseCommand));
            Disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_control.RightButton, _viewModel.IncreaseCommand));
        }

        private readonly SpectrumBinsNumberOptionViewModel _viewModel;

        private ThemedTextField2 _binsNumberLabel;
        private ThemedTextField2 _binsNumber;
        private ScrollButtons _control;

        /// <summary>
        /// Holds every disposable created in InitialiseBins, so one Dispose call releases all of
        /// them.
        /// </summary>
        private readonly CompositeDisposable Disposables = new CompositeDisposable();

        protected override void Dispose(bool disposing)
        {
            // Owned resources are released only on an explicit dispose; the base class is still
            // called in both cases.
            if (disposing) Disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
