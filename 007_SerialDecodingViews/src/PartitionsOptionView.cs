/*
 * Builds a small AppKit panel with a localized label above a stepper control that wraps a
 * range-limited number input, and binds them to a partitions view model. The constructor creates
 * and lays out the subviews, then binds the text, the commands and the enabled flag, and then
 * calls Invalidate on the view model. Views and bindings are collected in one CompositeDisposable,
 * which Dispose releases on an explicit dispose.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Rulers.Phase;

namespace SerialDecodingViews
{
    public class PartitionsOptionView : NSView
    {
        /// <summary>
        /// Holds the input, its container, the stepper and the binding subscriptions, so one
        /// Dispose call tears them all down.
        /// </summary>
        readonly CompositeDisposable _disposable = new CompositeDisposable();

        ThemedTextField2 _partitionsLabel;
        RangeInputView<PhaseRulersPartitionsOptionViewModel> _partitionsValue;
        StepperView _partitionsStepper;

        PhaseRulersPartitionsOptionViewModel _vm;

        public PartitionsOptionView(PhaseRulersPartitionsOptionViewModel vm)
        {
            _vm = vm;

            CreateViews();
            SetupBindings();
            // Runs after SetupBindings, so anything Invalidate raises reaches handlers that are
            // already attached.
            _vm.Invalidate();
        }

        void CreateViews()
        {
            _partitionsLabel = ControlFactory.MakeLabel(_disposable, this, false);

            // The input edits PartitionsValue within Range. The lambda parameter _vm shadows the
            // field of the same name.
            _partitionsValue = new RangeInputView<PhaseRulersPartitionsOptionViewModel>(_vm, _vm => _vm.PartitionsValue, _vm => _vm.Range, 0, null)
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
            _disposable.Add(_partitionsValue);

            // The input is placed inside a container that the ScrollButtons control wraps, rather
            // than being added to this view directly.
            var container = new ConstrainedContainerView(_partitionsValue);
            _disposable.Add(container);

            var buttons = new ScrollButtons(container, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = UpDownGroupMetrics.ButtonWidth
            };
            buttons.CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
            _partitionsStepper = buttons;
            _disposable.Add(_partitionsStepper);

            _partitionsStepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _partitionsStepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

            AddSubview(_partitionsStepper);

            // Stacks the label over the stepper. The label is flush with the top, left and right
            // edges and 17 points tall. The stepper starts 5 points below it, spans the full width
            // and is 22 points tall. The content height is therefore 17 + 5 + 22 = 44.
            var constraints = new[] {
                NSLayoutConstraint.Create(_partitionsLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_partitionsLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_partitionsLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_partitionsLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 17),
                NSLayoutConstraint.Create(_partitionsStepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _partitionsLabel, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_partitionsStepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_partitionsStepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_partitionsStepper, NSLayoutAttribute.Width, NSLayoutRelation.Equal, this, NSLayoutAttribute.Width, 1, 0),
                NSLayoutConstraint.Create(_partitionsStepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22)
            };
            AddConstraints(constraints);
        }

        void SetupBindings()
        {
            _disposable.Add(_partitionsLabel.Localize("Rulers.Partitions"));
            // The input text shows PartitionsValue through the plain engineering-number formatter.
            _disposable.Add(_partitionsValue.Localize(() => _partitionsValue.Text, _vm, new Expression<Func<object>>[] { () => _vm.PartitionsValue }, ValueConverters.FormatEngineeringNumberPlain));
            // The right button runs Next and the left button runs Previous.
            _disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_partitionsStepper.RightButton, _vm.Next));
            _disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_partitionsStepper.LeftButton, _vm.Previous));
            // Keeps the stepper and the input enabled or disabled together, following the view
            // model's IsEnabled.
            _disposable.Add(_vm.AttachMethodUp(() => _vm.IsEnabled, Enable));
        }

        void Enable (bool b)
        {
            _partitionsStepper.IsEnabled = b;
            _partitionsValue.IsEnabled = b;
        }

        protected override void Dispose (
            bool disposing)
        {
            // Managed children are released only on an explicit dispose, not on the finalizer
            // path.
            if (disposing)
            {
                _disposable.Dispose();
            }

            base.Dispose (disposing);
        }
    }
}
