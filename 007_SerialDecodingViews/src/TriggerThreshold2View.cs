/*
 * Builds a collapsible panel with a localized title above a stepper. The stepper's middle is a
 * transparent button that holds a range input showing the view model's Threshold2. The constructor
 * creates the controls first, then wires the bindings, then invalidates the view model. Bindings
 * link the displayed text to Threshold2, the side buttons to the next/previous threshold commands,
 * and the enabled state to IsAvailable. Every binding and the range input go into one
 * CompositeDisposable, which is released when the view is disposed.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.Triggers.Properties;

namespace SerialDecodingViews
{
    /// <summary>
    /// Collapsible view editing the second trigger threshold.
    /// </summary>
    public class TriggerThreshold2View : CollapsibleView
    {
        /// <summary>
        /// Set only in the constructor; every binding and the click handler read from this
        /// instance.
        /// </summary>
        private TriggerThreshold2ViewModel viewModel;
        private NSButton thresholdButton;
        private RangeInputView<TriggerThreshold2ViewModel> rangeInput;
        private ThemedTextField2 titleLabel;
        private StepperView stepper;
        /// <summary>
        /// Owns the range input and every binding subscription so that one Dispose call releases
        /// them together.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public TriggerThreshold2View(TriggerThreshold2ViewModel viewModel)
        {
            this.viewModel = viewModel;
            // Must run before BindControls, because the bindings dereference the controls created
            // here; reversing the order would bind against null fields.
            CreateControls();
            BindControls();
            ((ViewModelBase)viewModel).Invalidate();
        }

        private void CreateControls()
        {
            // Serves as the click target and container for the range input; it is passed to
            // ScrollButtons below as the control placed between the two buttons.
            thresholdButton = new NSButton
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Transparent = true
            };
            AddSubview(thresholdButton);

            titleLabel = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                Font = AppFonts.SystemFont
            };

            // Reads its value from Threshold2 and its limits from Range. It starts disabled; the
            // IsAvailable binding in BindControls decides whether it becomes enabled.
            rangeInput = new RangeInputView<TriggerThreshold2ViewModel>(
                viewModel,
                _vm => _vm.Threshold2,
                _vm => _vm.Range,
                3,
                (ISynchronizedCollection<ViewModelBase>)null)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsBordered = false,
                TextAlignment = NSTextAlignment.Center,
                IsPopupEnabled = true,
                IsEnabled = false,
                IsBezeled = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFont
            };
            // Registered here so that disposing the view also disposes the range input.
            disposables.Add(rangeInput);
            thresholdButton.AddSubview(rangeInput);

            // Keeps the input centred in the button with at least 2 points of horizontal inset;
            // the inequality edges let it be smaller than the button without stretching.
            thresholdButton.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, thresholdButton, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, thresholdButton, NSLayoutAttribute.Left, 1, 2),
                NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, thresholdButton, NSLayoutAttribute.Right, 1, -2),
                NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, thresholdButton, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, thresholdButton, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, thresholdButton, NSLayoutAttribute.CenterY, 1, 0)
            });

            stepper = new ScrollButtons(thresholdButton, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = ValueSource.a(20)
            };
            stepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            stepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

            AddSubview(titleLabel);
            AddSubview(stepper);

            // CollapsedConstraint pins bottom to top, giving zero height. Only ExpandedConstraint
            // is installed below, so the view starts at its expanded height.
            CollapsedConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0);
            ExpandedConstraint = NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0);

            // Stacks the title at the top-left and the stepper 5 points below it at full width and
            // 22 points tall, so the expanded height is the title height plus 27.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(titleLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(titleLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(titleLabel, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, titleLabel, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                ExpandedConstraint
            });
        }

        private void BindControls()
        {
            // Keeps the title text in step with the current localization for that key.
            disposables.Add(CocoaLocalisationExtensions.Localize(titleLabel, "Triggers.Threshold2"));

            // Regenerates the input's text whenever Threshold2 changes, formatting it through
            // FormatEngineeringNumber.
            disposables.Add(CocoaLocalisationExtensions.Localize(
                rangeInput,
                () => rangeInput.Text,
                viewModel,
                new Expression<Func<object>>[] { () => viewModel.Threshold2 },
                ValueConverters.FormatEngineeringNumber));

            // Subscribed with a named method so Dispose can unsubscribe the same handler.
            thresholdButton.Activated += OnThresholdButtonActivated;

            // RightButton is bound to the next-threshold command and LeftButton to the
            // previous-threshold command, so the two buttons step in opposite directions.
            disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(stepper.RightButton, viewModel.NextThreshold));
            disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(stepper.LeftButton, viewModel.PreviousThreshold));

            // The stepper and the range input both follow IsAvailable, so when it is false neither
            // the buttons nor the input can be used.
            disposables.Add(NSObjectBindingExtensions.AttachPropertyUp<bool>(stepper, () => stepper.IsEnabled, viewModel, () => viewModel.IsAvailable));
            disposables.Add(NSObjectBindingExtensions.AttachPropertyUp<bool>(rangeInput, () => rangeInput.IsEnabled, viewModel, () => viewModel.IsAvailable));
        }

        private void OnThresholdButtonActivated(object sender, EventArgs args)
        {
            // Clicks are ignored while the threshold is unavailable, matching the disabled state
            // set by the bindings.
            if (viewModel.IsAvailable)
            {
                rangeInput.Refresh();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is removed before the bindings are torn down, so no click can reach
                // a disposed range input; the base class then disposes last.
                thresholdButton.Activated -= OnThresholdButtonActivated;
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
