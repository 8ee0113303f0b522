/*
 * Builds a macOS panel for channel frequency counting that shows a threshold image, upper and
 * lower threshold steppers, and a device input range stepper, all bound to one view model. The
 * constructor builds the view tree and constraints first, then calls Invalidate on the view model.
 * The view's visibility follows the view model's IsEnabled; when it is hidden, a zero-height
 * constraint collapses it. Every view, localization handle, subscription and event handler created
 * here is added to one CompositeDisposable, which is released when the view is disposed with
 * disposing set to true.
 */
using System;
using AppKit;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Velbebex.Common.Types;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.ChannelOptions;

// ReSharper disable once CheckNamespace
namespace SerialDecodingViews
{
    internal sealed class ChannelFrequencyCountingRangesView : NSView
    {
        private readonly ChannelFrequencyCountingRangesViewModel viewModel;
        /// <summary>
        /// Pins this view's height to 0 (multiplier 1, constant 0). It is created once in
        /// CreateLayout, added while hidden and removed while shown.
        /// </summary>
        private NSLayoutConstraint collapseConstraint;
        /// <summary>
        /// Holds every subview, binding and handler detacher that this view creates, so they can
        /// all be released together in Dispose.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public ChannelFrequencyCountingRangesView(ChannelFrequencyCountingRangesViewModel viewModel)
        {
            this.viewModel = viewModel;

            CreateLayout();
            // Invalidate runs only after CreateLayout has attached all bindings.
            viewModel.Invalidate();
        }

        /// <summary>
        /// Lays out a 92x79 image at the left edge. The label and control pairs are stacked to its
        /// right with a 7 pt gap, and the input range row below spans the full width. The input
        /// range's right edge uses multiplier 0.5, so a 400 pt wide view ends that control at x =
        /// 200. The image bottom and the input range bottom constraints have lowered priority so
        /// that the required collapse constraint can win when the view is hidden.
        /// </summary>
        private void CreateLayout()
        {
            // Opts this view into Auto Layout, so its parent must size and place it with
            // constraints.
            TranslatesAutoresizingMaskIntoConstraints = false;

            collapseConstraint = NSLayoutConstraint.Create(
                this,
                NSLayoutAttribute.Height,
                NSLayoutRelation.Equal,
                1,
                0);

            // Calls SetVisible with the view model's IsEnabled value; the returned handle is kept
            // so that disposal detaches this binding.
            disposables.Add(viewModel.AttachMethodUp(
                () => viewModel.IsEnabled,
                SetVisible));

            // create threshold image view
            var thresholdImage = CreateThresholdImage();

            // create upper threshold label
            var upperThresholdLabel = CreateLabel("Toolbars.ChannelFrequencyUpperThresholdLabel");

            // create upper threshold control
            var upperThreshold = CreateUpperThresholdControl();

            // create lower threshold label
            var lowerThresholdLabel = CreateLabel("Toolbars.ChannelFrequencyLowerThresholdLabel");

            // create lower threshold control
            var lowerThreshold = CreateLowerThresholdControl();

            // create device input range label
            var inputRangeLabel = CreateLabel("Toolbars.ChannelFrequencyDeviceInputRangeLabel");

            // create device input range control
            var inputRange = CreateInputRangeControl();

            // All subviews are added before the constraints below, because AppKit rejects
            // constraints between views that share no common ancestor.
            AddSubview(thresholdImage);
            AddSubview(upperThresholdLabel);
            AddSubview(upperThreshold);
            AddSubview(lowerThresholdLabel);
            AddSubview(lowerThreshold);
            AddSubview(inputRangeLabel);
            AddSubview(inputRange);

            // assign constraints
            AddConstraints(new[]
            {
                thresholdImage.LeftAnchor.ConstraintEqualToAnchor(LeftAnchor),
                thresholdImage.TopAnchor.ConstraintEqualToAnchor(upperThreshold.TopAnchor),
                WithBelowRequiredPriority(thresholdImage.BottomAnchor.ConstraintLessThanOrEqualToAnchor(BottomAnchor)),
                thresholdImage.WidthAnchor.ConstraintEqualToConstant(92),
                thresholdImage.HeightAnchor.ConstraintEqualToConstant(79),

                upperThresholdLabel.TopAnchor.ConstraintEqualToAnchor(TopAnchor),
                upperThresholdLabel.LeftAnchor.ConstraintEqualToAnchor(thresholdImage.RightAnchor, 7),
                upperThresholdLabel.HeightAnchor.ConstraintEqualToConstant(15),

                upperThreshold.TopAnchor.ConstraintEqualToAnchor(upperThresholdLabel.BottomAnchor, 5),
                upperThreshold.LeftAnchor.ConstraintEqualToAnchor(thresholdImage.RightAnchor, 7),
                upperThreshold.RightAnchor.ConstraintEqualToAnchor(RightAnchor),
                upperThreshold.HeightAnchor.ConstraintEqualToConstant(22),

                lowerThresholdLabel.TopAnchor.ConstraintEqualToAnchor(upperThreshold.BottomAnchor, 15),
                lowerThresholdLabel.LeftAnchor.ConstraintEqualToAnchor(thresholdImage.RightAnchor, 7),
                lowerThresholdLabel.RightAnchor.ConstraintLessThanOrEqualToAnchor(RightAnchor),
                lowerThresholdLabel.HeightAnchor.ConstraintEqualToConstant(15),

                lowerThreshold.LeftAnchor.ConstraintEqualToAnchor(thresholdImage.RightAnchor, 7),
                lowerThreshold.TopAnchor.ConstraintEqualToAnchor(lowerThresholdLabel.BottomAnchor, 5),
                lowerThreshold.RightAnchor.ConstraintEqualToAnchor(RightAnchor),
                lowerThreshold.BottomAnchor.ConstraintEqualToAnchor(inputRangeLabel.TopAnchor, -10),
                lowerThreshold.HeightAnchor.ConstraintEqualToConstant(22),

                inputRangeLabel.LeftAnchor.ConstraintEqualToAnchor(LeftAnchor),
                inputRangeLabel.RightAnchor.ConstraintLessThanOrEqualToAnchor(RightAnchor),
                inputRangeLabel.HeightAnchor.ConstraintEqualToConstant(15),

                inputRange.TopAnchor.ConstraintEqualToAnchor(inputRangeLabel.BottomAnchor, 5),
                inputRange.LeftAnchor.ConstraintEqualToAnchor(LeftAnchor),
                NSLayoutConstraint.Create(inputRange, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 0.5f, 0),
                WithBelowRequiredPriority(inputRange.BottomAnchor.ConstraintEqualToAnchor(BottomAnchor)),
                inputRange.HeightAnchor.ConstraintEqualToConstant(22)
            });
        }

        /// <summary>
        /// Sets the priority to one below Required (1000 - 1 = 999), so the layout engine may break
        /// this constraint instead of a required one such as the zero-height collapse constraint.
        /// </summary>
        private static NSLayoutConstraint WithBelowRequiredPriority(NSLayoutConstraint constraint)
        {
            constraint.Priority = (float)NSLayoutPriority.Required - 1;
            return constraint;
        }

        /// <summary>
        /// Shows or hides the panel. When it is hidden, the added zero-height constraint overrides
        /// the priority-999 bottom pins. When it is shown, that constraint is removed and the
        /// content defines the height again.
        /// </summary>
        private void SetVisible(bool show)
        {
            Hidden = !show;

            if (show)
                RemoveConstraint(collapseConstraint);
            else
                AddConstraint(collapseConstraint);
        }

        private NSView CreateThresholdImage()
        {
            // Scales the image proportionally into the fixed 92x79 frame that CreateLayout
            // assigns.
            var imageView = new NSImageView
            {
                CanDrawSubviewsIntoLayer = true,
                ImageScaling = NSImageScale.ProportionallyUpOrDown,
                Animates = true,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // The localization handle and the image view are both tracked so that disposal
            // releases them.
            disposables.Add(imageView.Localize("IconsImages.FrequencyCounting_ThresholdImage_368x316"));
            disposables.Add(imageView);

            return imageView;
        }

        /// <summary>
        /// The outer property selector closes over this view's view model and feeds the localized
        /// text binding. The commands are passed decrement first, as CreateThresholdControl
        /// expects.
        /// </summary>
        private NSView CreateUpperThresholdControl() => CreateThresholdControl(
            viewModel,
            _vm => _vm.UpperThresholdValue,
            _vm => _vm.UpperThresholdRange,
            () => viewModel.UpperThresholdValue,
            viewModel.DecreaseUpperThresholdValue,
            viewModel.IncreaseUpperThresholdValue
        );

        private NSView CreateLowerThresholdControl() => CreateThresholdControl(
            viewModel,
            _vm => _vm.LowerThresholdValue,
            _vm => _vm.LowerThresholdRange,
            () => viewModel.LowerThresholdValue,
            viewModel.DecreaseLowerThresholdValue,
            viewModel.IncreaseLowerThresholdValue
        );

        /// <summary>
        /// Builds a centered text label showing the current input range, wrapped in a container and
        /// placed between stepper buttons that run the view model's input range commands.
        /// </summary>
        private NSView CreateInputRangeControl()
        {
            // create label
            var inputRangeResultLabel = CreateLabel();
            inputRangeResultLabel.Alignment = NSTextAlignment.Center;

            // Assigning a new Disposable to a SerialDisposable disposes the previous one, so only
            // the localization for the latest range stays attached.
            var inputRangeLocalization = new SerialDisposable();
            disposables.Add(inputRangeLocalization);
            // Whenever InputRange changes, the label is relocalized. A null range falls back to
            // the "CommonTerms.Empty" resource key.
            disposables.Add(viewModel.AttachMethodUp(
                () => viewModel.InputRange,
                inputRange => inputRangeLocalization.Disposable = inputRangeResultLabel.Localize(
                    inputRange?.ToResourceString(3, true) ?? "CommonTerms.Empty")));

            // create label container
            var container = new ConstrainedContainerView(inputRangeResultLabel)
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            disposables.Add(container);

            // The increase command is passed first, matching CreateStepper's parameter order.
            return CreateStepper(viewModel.IncreaseInputRange, viewModel.DecreaseInputRange, container);
        }

        /// <summary>
        /// Builds a range input bound to the selected value and range of vm. It places the input
        /// inside a transparent button and wraps that button with decrement and increment buttons.
        /// The parameters take decrement before increment, but the CreateStepper call passes them
        /// in the opposite order to match its signature.
        /// </summary>
        private StepperView CreateThresholdControl<T>(
            T vm,
            Expression<Func<T, EngineeringNumber>> levelSelector,
            Expression<Func<T, Range<EngineeringNumber>>> rangeSelector,
            Expression<Func<object>> outerPropertySelector,
            ICommand decrementCommand,
            ICommand incrementCommand)
            where T : ViewModelBase
        {
            // create range input
            var rangeInput = new RangeInputView<T>(
                vm,
                levelSelector,
                rangeSelector,
                3,
                null)
            {
                IsPopupEnabled = true,
                IsEnabled = true,
                TranslatesAutoresizingMaskIntoConstraints = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFont
            };
            disposables.Add(rangeInput);

            // assign localized text handler
            disposables.Add(rangeInput.Localize(
                () => rangeInput.Text,
                viewModel,
                new[] { outerPropertySelector },
                ValueConverters.FormatEngineeringNumber));

            // create wrapper
            var wrapper = new NSButton
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Transparent = true
            };

            // add subview
            wrapper.AddSubview(rangeInput);

            // A click on the transparent wrapper button calls Refresh on the range input.
            // Disposing the subscription removes the Activated handler.
            disposables.Add(Observable.FromEventPattern<EventHandler, EventArgs>(
                    handler => wrapper.Activated += handler,
                    handler => wrapper.Activated -= handler)
                .Subscribe(_ => rangeInput.Refresh()));
            disposables.Add(wrapper);

            // Centers the range input inside the wrapper, keeps it at least 2 pt from each side
            // and never lets it extend beyond the wrapper.
            wrapper.AddConstraints(new[]
            {
                rangeInput.TopAnchor.ConstraintGreaterThanOrEqualToAnchor(wrapper.TopAnchor),
                rangeInput.LeftAnchor.ConstraintGreaterThanOrEqualToAnchor(wrapper.LeftAnchor, 2),
                rangeInput.RightAnchor.ConstraintLessThanOrEqualToAnchor(wrapper.RightAnchor, -2),
                rangeInput.BottomAnchor.ConstraintLessThanOrEqualToAnchor(wrapper.BottomAnchor),
                rangeInput.CenterXAnchor.ConstraintEqualToAnchor(wrapper.CenterXAnchor),
                rangeInput.CenterYAnchor.ConstraintEqualToAnchor(wrapper.CenterYAnchor)
            });

            return CreateStepper(incrementCommand, decrementCommand, wrapper);
        }

        /// <summary>
        /// Puts containerView between two 16 pt wide buttons. The left button runs the decrement
        /// command and the right button runs the increment command; a null command makes its button
        /// do nothing.
        /// </summary>
        private StepperView CreateStepper(ICommand increment, ICommand decrement, NSView containerView)
        {
            // Named local functions give each handler one delegate instance, so the same instance
            // can be unsubscribed later.
            void Decrease(object sender, EventArgs e)
            {
                decrement?.Execute(null);
            }

            void Increase(object sender, EventArgs e)
            {
                increment?.Execute(null);
            }

            var wrapper = new ScrollButtons(containerView, true)
            {
                ButtonWidth = 16,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            wrapper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            wrapper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            disposables.Add(wrapper);

            wrapper.LeftButton.Clicked += Decrease;
            // Removes the Clicked handler when the disposables are disposed, so the button keeps
            // no reference to this view's commands.
            disposables.Add(Disposable.Create(() => wrapper.LeftButton.Clicked -= Decrease));

            wrapper.RightButton.Clicked += Increase;
            disposables.Add(Disposable.Create(() => wrapper.RightButton.Clicked -= Increase));

            return wrapper;
        }

        /// <summary>
        /// Creates a non-editable, borderless, transparent label. Only a non-empty title is
        /// localized; an empty title leaves the text to be set elsewhere, as
        /// CreateInputRangeControl does.
        /// </summary>
        private ThemedTextField2 CreateLabel(string title = "")
        {
            // create label
            var label = new ThemedTextField2();
            label.TranslatesAutoresizingMaskIntoConstraints = false;
            label.Enabled = true;
            label.Editable = false;
            label.Bezeled = false;
            label.Bordered = false;
            label.DrawsBackground = false;
            label.Alignment = NSTextAlignment.Left;
            label.Font = AppFonts.SystemFont;

            disposables.Add(label);
            if (string.IsNullOrEmpty(title) == false)
                disposables.Add(label.Localize(title));

            return label;
        }

        protected override void Dispose(bool disposing)
        {
            // Tracked resources are released only on the explicit dispose path, and before
            // base.Dispose runs.
            if (disposing)
                disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
