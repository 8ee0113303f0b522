/*
 * Builds a macOS panel that shows a localized title above a pair of scroll buttons wrapped around
 * an editable range input, all driven by a SpectrumPeakSpanViewModel. The constructor runs Setup,
 * which creates the subviews and lays them out, then Bind, which wires the right and left buttons
 * to the view model's Increase and Decrease commands and keeps the input's text in step with
 * PeakSpan. Every created view and subscription is added to one CompositeDisposable, which is
 * released as a whole when the view is disposed.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls;
using Foundation;

namespace SerialDecodingViews
{
    internal sealed class SpectrumPeakSpanView : NSView
    {
        private readonly SpectrumPeakSpanViewModel _viewModel;
        /// <summary>
        /// Holds the title label, range input, scroll buttons and every binding or event
        /// subscription, so disposing it in Dispose tears all of them down at once.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private ScrollButtons _scrollButtons;
        /// <summary>
        /// Assigned inside CreateScrollButtons, so it stays null until Setup has run; Bind reads it
        /// and therefore depends on that order.
        /// </summary>
        private RangeInputView<SpectrumPeakSpanViewModel> _rangeInputView;

        public SpectrumPeakSpanView(SpectrumPeakSpanViewModel viewModel)
        {
            _viewModel = viewModel;

            // Setup must come before Bind: Bind reaches _scrollButtons and _rangeInputView, which
            // exist only after Setup has created them, and would throw a NullReferenceException
            // otherwise.
            Setup();

            Bind();

            // Called only after the subviews and bindings are in place.
            _viewModel.Invalidate();
        }

        private void Setup()
        {
            // Turned off so the container that adds this view can place it with Auto Layout
            // constraints instead of an autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            var titleLabel = CreateTitleLabel();
            _disposables.Add(titleLabel);
            // The localization subscription is kept as well, so it ends together with the view.
            _disposables.Add(titleLabel.Localize("Measurements.SpectrumPeakSpanBins"));

            _scrollButtons = CreateScrollButtons();

            AddSubview(titleLabel);
            AddSubview(_scrollButtons);

            // The title is pinned to the top-left and may be narrower than the view. The scroll
            // buttons sit 5 points below it, share the left edge and reach down to the bottom
            // edge. Their right edge is tied to the view's right edge with a multiplier taken from
            // ConstantTable.
            AddConstraints(new[]
                               {
                                   // Title label.
                                   NSLayoutConstraint.Create(titleLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                                   NSLayoutConstraint.Create(titleLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                                   NSLayoutConstraint.Create(titleLabel, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),

                                   // Scroll buttons.
                                   NSLayoutConstraint.Create(_scrollButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                                   NSLayoutConstraint.Create(_scrollButtons, NSLayoutAttribute.Top, NSLayoutRelation.Equal, titleLabel, NSLayoutAttribute.Bottom, 1, 5),
                                   NSLayoutConstraint.Create(_scrollButtons, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, (nfloat)ConstantTable.c(42), 0),
                                   NSLayoutConstraint.Create(_scrollButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
                               });
        }

        private ThemedTextField2 CreateTitleLabel()
        {
            // A text field that is not editable and has no bezel, border or background serves as a
            // plain label.
            var titleLabel = new ThemedTextField2
                                 {
                                     TranslatesAutoresizingMaskIntoConstraints = false,
                                     Enabled = true,
                                     Editable = false,
                                     Bezeled = false,
                                     Bordered = false,
                                     DrawsBackground = false,
                                     Alignment = NSTextAlignment.Left,
                                     Font = AppFonts.SystemFont
                                 };

            return titleLabel;
        }

        private void Bind()
        {
            // The right arrow runs Increase and the left arrow runs Decrease; both bindings are
            // disposable, so they are detached along with the view.
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_scrollButtons.RightButton, _viewModel.Increase));
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_scrollButtons.LeftButton, _viewModel.Decrease));

            // Sets the range input's text from PeakSpan, formatted by FormatEngineeringNumber; the
            // expression array names PeakSpan as the property whose changes update that text.
            _disposables.Add(_rangeInputView.Localize(() => _rangeInputView.Text,
                                                      _viewModel,
                                                      new Expression<Func<object>>[] { () => _viewModel.PeakSpan },
                                                      ValueConverters.FormatEngineeringNumber));
        }

        private ScrollButtons CreateScrollButtons()
        {
            // An empty-titled, transparent button forms the middle element of the scroll buttons
            // and hosts the range input, so a click between the arrows lands on it.
            var button = new NSButton
                             {
                                 TranslatesAutoresizingMaskIntoConstraints = false,
                                 Title = string.Empty,
                                 Transparent = true
                             };

            // The input is handed the view model together with expressions for PeakSpan as its
            // value and Range as its range.
            _rangeInputView =
                new RangeInputView<SpectrumPeakSpanViewModel>(_viewModel,
                                                              vm => vm.PeakSpan,
                                                              vm => vm.Range,
                                                              0,
                                                              null)
                    {
                        IsPopupEnabled = true,
                        IsEnabled = true,
                        TranslatesAutoresizingMaskIntoConstraints = false,
                        HasBackground = false,
                        TextFont = AppFonts.SystemFont
                    };

            // Registered here because the host button keeps it only as a subview.
            _disposables.Add(_rangeInputView);

            button.AddSubview(_rangeInputView);

            // The input is centered in the button and each edge may only lie inside the button's
            // matching edge, so it can be narrower or shorter than the button but never spills
            // past it.
            button.AddConstraints(new[]
                                      {
                                          NSLayoutConstraint.Create(_rangeInputView,
                                                                    NSLayoutAttribute.Top,
                                                                    NSLayoutRelation.GreaterThanOrEqual,
                                                                    button,
                                                                    NSLayoutAttribute.Top,
                                                                    1,
                                                                    0),
                                          NSLayoutConstraint.Create(_rangeInputView,
                                                                    NSLayoutAttribute.Left,
                                                                    NSLayoutRelation.GreaterThanOrEqual,
                                                                    button,
                                                                    NSLayoutAttribute.Left,
                                                                    1,
                                                                    0),
                                          NSLayoutConstraint.Create(_rangeInputView,
                                                                    NSLayoutAttribute.Right,
                                                                    NSLayoutRelation.LessThanOrEqual,
                                                                    button,
                                                                    NSLayoutAttribute.Right,
                                                                    1,
                                                                    0),
                                          NSLayoutConstraint.Create(_rangeInputView,
                                                                    NSLayoutAttribute.Bottom,
                                                                    NSLayoutRelation.LessThanOrEqual,
                                                                    button,
                                                                    NSLayoutAttribute.Bottom,
                                                                    1,
                                                                    0),
                                          NSLayoutConstraint.Create(_rangeInputView,
                                                                    NSLayoutAttribute.CenterX,
                                                                    NSLayoutRelation.Equal,
                                                                    button,
                                                                    NSLayoutAttribute.CenterX,
                                                                    1,
                                                                    0),
                                          NSLayoutConstraint.Create(_rangeInputView,
                                                                    NSLayoutAttribute.CenterY,
                                                                    NSLayoutRelation.Equal,
                                                                    button,
                                                                    NSLayoutAttribute.CenterY,
                                                                    1,
                                                                    0)
                                      });

            // The host button becomes the center of the ScrollButtons control, and the arrow width
            // comes from ConstantTable.
            var scrollButtons = new ScrollButtons(button, true)
                                    {
                                        TranslatesAutoresizingMaskIntoConstraints = false,
                                        ButtonWidth = ConstantTable.a(20)
                                    };

            scrollButtons.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            scrollButtons.RightButton.BezelStyle = NSBezelStyle.RegularSquare;

            _disposables.Add(scrollButtons);

            // Each click on the host button refreshes the range input. Disposing this subscription
            // removes the Activated handler through the second lambda.
            _disposables.Add(Observable.FromEventPattern<EventHandler, EventArgs>(handler => button.Activated += handler,
                                                                                  handler => button.Activated -= handler)
                                       .Subscribe(_ => _rangeInputView.Refresh()));

            return scrollButtons;
        }

        protected override void Dispose(bool disposing)
        {
            // The composite is released only when disposing is true, meaning an explicit Dispose
            // rather than a finalizer call; base.Dispose runs in both cases.
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
