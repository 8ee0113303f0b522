/*
 * Builds a macOS panel with a localized caption above a numeric input and step buttons, all driven
 * by a phase-ruler upper-option view model. The constructor creates the subviews, pins them with
 * Auto Layout, binds them, then calls Invalidate on the view model. Owned controls and binding
 * subscriptions are collected in one CompositeDisposable and released together when the view is
 * disposed.
 */
using System;
using System.Linq.Expressions;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Rulers.Phase.Custom;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public class UpperRulerOptionView : NSView
    {
        /// <summary>
        /// Holds the input, its container, the step control and the bindings added in BindData, so
        /// one Dispose call releases them all.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        private readonly PhaseRulersUpperOptionViewModel _vm;
        private ThemedTextField2 _label;
        private RangeInputView<PhaseRulersUpperOptionViewModel> _input;
        private StepperView _control;

        /// <summary>
        /// The order is required: InitialiseLayout constrains _label and _control, so they must
        /// exist first, and BindData needs both the label and the input.
        /// </summary>
        public UpperRulerOptionView(PhaseRulersUpperOptionViewModel vm)
        {
            _vm = vm;
            InitialiseSubviews();
            InitialiseLayout();
            BindData();
            _vm.Invalidate();
        }

        private void InitialiseSubviews()
        {
            _label = ControlFactory.MakeLabel(_disposable, this, false);

            // The input shows BoundaryValue and is limited by the view model's Range. It is
            // wrapped in a container that the ScrollButtons control receives.
            _input = new RangeInputView<PhaseRulersUpperOptionViewModel>(_vm, vm => vm.BoundaryValue, vm => vm.Range, 0, null)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsBordered = false,
                TextAlignment = NSTextAlignment.Center,
                IsPopupEnabled = true,
                IsEnabled = true,
                IsBezeled = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFontMedium
            };
            _disposable.Add(_input);

            var container = new ConstrainedContainerView(_input);
            _disposable.Add(container);

            var buttons = new ScrollButtons(container, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = Velbebex.Services.Definitions.UpDownGroupDimensions.ButtonWidth
            };
            buttons.CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
            _control = buttons;
            _disposable.Add(_control);

            _control.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _control.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

            // Only _control is added as a subview here. The input reaches the view through the
            // container passed to ScrollButtons.
            AddSubview(_control);
        }

        private void InitialiseLayout()
        {
            // Stacks the label over the control, with a 5-point gap. Both span the full width. The
            // control's bottom is pinned to this view's bottom, so total height is the label
            // height plus 5 plus the control height.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(19)),

                NSLayoutConstraint.Create(_control, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_control, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_control, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_control, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_control, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(5))
            });
        }

        private void BindData()
        {
            _disposable.Add(_label.Localize("Rulers.Upper"));
            // SetEnabled runs whenever IsEnabled changes, so the step buttons and the text input
            // are enabled or disabled together.
            _disposable.Add(_vm.AttachMethodUp(() => _vm.IsEnabled, SetEnabled));
            // The left button runs the Previous command and the right button runs Next.
            _disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_control.LeftButton, _vm.Previous));
            _disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_control.RightButton, _vm.Next));
            // Refreshes the input text from BoundaryValue, formatted by FormatEngineeringNumber.
            _disposable.Add(_input.Localize(() => _input.Text, _vm, new Expression<Func<object>>[] { () => _vm.BoundaryValue }, ValueConverters.FormatEngineeringNumber));
        }

        private void SetEnabled(bool enabled)
        {
            _control.IsEnabled = enabled;
            _input.IsEnabled = enabled;
        }

        /// <summary>
        /// The bindings and owned controls are released only on explicit disposal. When disposing
        /// is false, only the base cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _disposable.Dispose();

            base.Dispose(disposing);
        }
    }
}
