/*
 * Builds a macOS panel that shows a localized caption above a stepper, with an editable threshold
 * field in the stepper's centre, all bound to a DigitalPortThresholdViewModel. The constructor
 * creates and lays out the controls, then attaches the localisation and command bindings, and only
 * then invalidates the view model. The left and right stepper buttons run the view model's
 * decrease and increase commands, and clicking the transparent container refreshes the field. The
 * label, field, stepper, bindings and the unhooking of the container's handler are all collected
 * in one CompositeDisposable, which Dispose(true) releases in one step.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.Common.Types;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels;
using Velbebex.ViewModels.DigitalChannels;

namespace SerialDecodingViews
{
    public class DigitalPortThresholdView : NSView
    {
        /// <summary>
        /// The field, the commands and the localisation bindings all share this view model, and it
        /// is never replaced after construction.
        /// </summary>
        private readonly DigitalPortThresholdViewModel _viewModel;
        private ThemedTextField2 _label;
        private ScrollButtons _thresholdStepper;
        private NSButton _containerContainer;
        /// <summary>
        /// Collects everything that must be torn down with this view, so teardown needs only a
        /// single Dispose call.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        private RangeInputView<DigitalPortThresholdViewModel> _doubleRangeField;

        public DigitalPortThresholdView(DigitalPortThresholdViewModel ch)
        {
            // Must be assigned before OnCreateControls runs, because the field and the bindings
            // capture it.
            _viewModel = ch;
            OnCreateControls();
            OnLocalizeControls();
            // Runs after both setup steps, so any notification it raises reaches bindings that
            // already exist.
            _viewModel.Invalidate();
        }

        private void OnCreateControls()
        {
            // The parent's constraints size and place this view, not its autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            // With no bezel, border or background and editing turned off, the label works as a
            // static caption; its text comes from the localisation binding.
            _label = new ThemedTextField2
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
            _disposable.Add(_label);

            // The value and range are passed as expressions over the view model, so the field
            // works against ThresholdValue and is given ThresholdRange.
            _doubleRangeField = new RangeInputView<DigitalPortThresholdViewModel>(
                _viewModel,
                _vm => _vm.ThresholdValue,
                _vm => _vm.ThresholdRange,
                3,
                null)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsBordered = false,
                TextAlignment = NSTextAlignment.Center,
                IsPopupEnabled = false,
                IsEnabled = true,
                IsBezeled = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFont
            };
            _disposable.Add(_doubleRangeField);

            // A transparent button hosts the field, so a click anywhere in the stepper's centre
            // reaches OnContainerActivated.
            _containerContainer = new NSButton
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Transparent = true,
            };
            _containerContainer.Activated += OnContainerActivated;
            // Registers the unsubscription as a disposable, so disposing the view detaches the
            // handler; otherwise the button would keep a reference to this view.
            _disposable.Add(Disposable.Create(OnDetachContainer));

            // The field must be a subview of the container before constraints that join the two
            // are added; AppKit rejects constraints between views that are outside one hierarchy.
            _containerContainer.AddSubview(_doubleRangeField);
            // The inequality edges let the field be smaller than the container, and the CenterX
            // equality keeps it centred. The left edge is inset by 2 points.
            _containerContainer.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(
                    _doubleRangeField, NSLayoutAttribute.Top,
                    NSLayoutRelation.GreaterThanOrEqual,
                    _containerContainer, NSLayoutAttribute.Top,
                    1.0f, 0.0f),
                NSLayoutConstraint.Create(
                    _doubleRangeField, NSLayoutAttribute.Left,
                    NSLayoutRelation.GreaterThanOrEqual,
                    _containerContainer, NSLayoutAttribute.Left,
                    1.0f, 2.0f),
                NSLayoutConstraint.Create(
                    _doubleRangeField, NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual,
                    _containerContainer, NSLayoutAttribute.Right,
                    1.0f, ConstantTable.a(76)),
                NSLayoutConstraint.Create(
                    _doubleRangeField, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.LessThanOrEqual,
                    _containerContainer, NSLayoutAttribute.Bottom,
                    1.0f, 0.0f),
                NSLayoutConstraint.Create(
                    _doubleRangeField, NSLayoutAttribute.CenterX,
                    NSLayoutRelation.Equal,
                    _containerContainer, NSLayoutAttribute.CenterX,
                    1.0f, 0.0f),
                NSLayoutConstraint.Create(
                    _doubleRangeField, (NSLayoutAttribute)ConstantTable.a(14),
                    NSLayoutRelation.Equal,
                    _containerContainer, (NSLayoutAttribute)ConstantTable.a(14),
                    1.0f, 0.0f)
            });

            // The container passed here becomes the middle part of the stepper, between its left
            // and right buttons.
            _thresholdStepper = new ScrollButtons(_containerContainer, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = ConstantTable.a(20)
            };
            _disposable.Add(_thresholdStepper);

            _thresholdStepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _thresholdStepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

            // The label and stepper are added as subviews before the constraints that reference
            // them.
            AddSubview(_label);
            // The constraints below assume both views are already subviews of this view.
            AddSubview(_thresholdStepper);
            // These constraints form a vertical chain: the label's top offset and height, a
            // 5-point gap down to the stepper, and the stepper's bottom pinned to this view's
            // bottom, so this view's height follows from the chain. Both views are aligned to the
            // left edge, and the label may not extend past the right edge.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(
                    _label, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Top,
                    1.0f, ConstantTable.a(19)),
                NSLayoutConstraint.Create(
                    _label, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Left,
                    1.0f, 0.0f),
                NSLayoutConstraint.Create(
                    _label, NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual,
                    this, NSLayoutAttribute.Right,
                    1.0f, 0.0f),
                NSLayoutConstraint.Create(
                    _label, NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    1.0f, ConstantTable.a(19)),
                NSLayoutConstraint.Create(
                    _thresholdStepper, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    _label, NSLayoutAttribute.Bottom,
                    1.0f, 5.0f),
                NSLayoutConstraint.Create(
                    _thresholdStepper, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Left,
                    1.0f, 0.0f),
                NSLayoutConstraint.Create(
                    _thresholdStepper, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Bottom,
                    1.0f, 0.0f),
                NSLayoutConstraint.Create(
                    _thresholdStepper, NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal,
                    1.0f, (nfloat)ConstantTable.c(15)),
                NSLayoutConstraint.Create(
                    _thresholdStepper, NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    1.0f, ConstantTable.a(5))
            });
        }

        private void OnLocalizeControls()
        {
            // The label's text is looked up under this key, and the returned disposable ends the
            // localisation binding.
            _disposable.Add(CocoaLocalisationExtensions.Localize(_label, "DigitalPorts.Threshold"));

            // The left button lowers the threshold and the right button raises it; each binding is added
            // to the composite disposable so it is released with the view.
            _disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_thresholdStepper.LeftButton, _viewModel.DecreaseThresholdValue));
            _disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_thresholdStepper.RightButton, _viewModel.IncreaseThresholdValue));

            // The field's text is produced by formatting ThresholdValue with the engineering
            // number converter; ThresholdValue is also listed as the dependency expression.
            _disposable.Add(CocoaLocalisationExtensions.Localize(
                _doubleRangeField,
                () => _doubleRangeField.Text,
                _viewModel,
                new Expression<Func<object>>[] { () => _viewModel.ThresholdValue },
                ValueConverters.FormatEngineeringNumber));
        }

        private void OnContainerActivated(object sender, EventArgs e)
        {
            // Makes the field show the view model's current value again when the container is
            // clicked.
            _doubleRangeField.Refresh();
        }

        private void OnDetachContainer()
        {
            // Runs when _disposable is disposed, through the registration made in
            // OnCreateControls.
            _containerContainer.Activated -= OnContainerActivated;
        }

        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on the explicit Dispose path, not during
            // finalization.
            if (disposing)
                _disposable.Dispose();

            base.Dispose(disposing);
        }
    }
}
