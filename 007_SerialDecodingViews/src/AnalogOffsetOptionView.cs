/*
 * Builds a macOS option row for a channel's analog offset: a read-only caption above a stepper
 * whose middle holds a numeric range input tied to the view model's Offset and Range. The
 * constructor runs Setup to create the controls, AddSubviews to place them with Auto Layout, then
 * AddCons to wire localization, commands and enabled state, and finally invalidates the view
 * model. Every binding goes into one CompositeDisposable that is released when the view is
 * disposed. IsAvailable changes swap which of two bottom constraints is installed, so the row
 * either reaches down to the stepper or collapses to zero height.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;

using AppKit;

using CoreGraphics;

using Foundation;

using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.ChannelOptions;

namespace SerialDecodingViews
{
    public class AnalogOffsetOptionView : NSView
    {
        /// <summary>
        /// Supplies Offset, Range, IsAvailable, IsEnabled and the Increase and Decrease commands;
        /// this view never disposes it.
        /// </summary>
        private readonly ChannelAnalogOffsetOptionViewModel vm;

        /// <summary>
        /// Collects every subscription made in AddCons so that Dispose(bool) can release them
        /// together.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        
        private ThemedTextField2 label;
        private RangeInputView<ChannelAnalogOffsetOptionViewModel> numeric;

        private StepperView incr_decr;

        /// <summary>
        /// Pins the stepper's bottom to this view's bottom; installed by SetAvailable only while
        /// the option is available.
        /// </summary>
        private NSLayoutConstraint labelConstraint;

        /// <summary>
        /// Ties this view's bottom to its own top, which gives it zero height; installed by
        /// SetAvailable while the option is unavailable.
        /// </summary>
        private NSLayoutConstraint incr_decrConstraint;

        private readonly nfloat IncrDecrWidth = (nfloat)ConstantTable.c(7);

        private readonly nfloat NumericWidth = (nfloat)ConstantTable.c(40);

        public AnalogOffsetOptionView(ChannelAnalogOffsetOptionViewModel _vm)
        {
            this.vm = _vm;

            Setup();

            AddSubviews();

            AddCons();

            // Comes after AddCons, so the IsAvailable handler and the other bindings are already
            // attached when the view model is invalidated.
            this.vm.Invalidate();
        }

        private void Setup()
        {
            label = new ThemedTextField2
            { TranslatesAutoresizingMaskIntoConstraints = false, Enabled = true, Editable = false, Bezeled = false, Bordered = false, DrawsBackground = false, Alignment = NSTextAlignment.Left, Font = AppFonts.SystemFont };

            // The first lambda selects Offset as the edited value and the second selects Range as
            // its limits; no synchronized collection is passed.
            numeric = new RangeInputView<ChannelAnalogOffsetOptionViewModel>(this.vm, _vm => _vm.Offset, _vm => _vm.Range, 3, (ISynchronizedCollection<ViewModelBase>)null)
            { TranslatesAutoresizingMaskIntoConstraints = false, IsBordered = false, TextAlignment = NSTextAlignment.Center, IsPopupEnabled = true, IsEnabled = true, IsBezeled = false, HasBackground = false, TextFont = AppFonts.SystemFont };

            // The container's left and right constraints make the numeric field exactly as wide as
            // its container, which ScrollButtons then places between its two buttons.
            var numericContainer = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
            numericContainer.AddSubview(numeric);
            numericContainer.AddConstraints(new[] {
                NSLayoutConstraint.Create(numeric, NSLayoutAttribute.Left, NSLayoutRelation.Equal, numericContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(numeric, NSLayoutAttribute.Right, NSLayoutRelation.Equal, numericContainer, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(numeric, (NSLayoutAttribute)ConstantTable.a(14), NSLayoutRelation.Equal, numericContainer, (NSLayoutAttribute)ConstantTable.a(14), 1, 0)
                });

            // Kept through its StepperView type; its LeftButton and RightButton are bound to
            // Decrease and Increase in AddCons.
            var scrollButtons = new ScrollButtons(numericContainer, true)
            { TranslatesAutoresizingMaskIntoConstraints = false, ButtonWidth = ConstantTable.a(24) };
            scrollButtons.CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
            incr_decr = scrollButtons;

            incr_decr.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            incr_decr.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
        }

        private void AddSubviews()
        {
            var container = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
            this.AddSubview(container);

            container.AddSubview(label);

            this.AddSubview(incr_decr);

            // Created here but not added; SetAvailable decides which of the two bottom constraints
            // is active.
            labelConstraint = NSLayoutConstraint.Create(incr_decr, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0);
            
            incr_decrConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0);

            container.AddConstraints(new[] {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, container, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, container, NSLayoutAttribute.Right, 1, 0)
                });

            // The caption container spans the top edge. The stepper sits IncrDecrWidth below it,
            // is NumericWidth tall and matches this view's width.
            this.AddConstraints(new[] {
                NSLayoutConstraint.Create(container, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(container, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(container, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(container, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(19)),
                NSLayoutConstraint.Create(incr_decr, NSLayoutAttribute.Top, NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom, 1, IncrDecrWidth),
                NSLayoutConstraint.Create(incr_decr, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(incr_decr, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, (nfloat)ConstantTable.c(27), 0),
                NSLayoutConstraint.Create(incr_decr, NSLayoutAttribute.Width, NSLayoutRelation.Equal, this, NSLayoutAttribute.Width, 1, 0),
                NSLayoutConstraint.Create(incr_decr, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, NumericWidth)
                });
        }

        private void AddCons()
        {
            disposables.Add(label.Localize("Toolbars.ChannelAnalogOffsetOptionLabel"));
            // The field's text shows Offset formatted as an engineering number, and the expression
            // array makes Offset the property whose changes update that text.
            disposables.Add(numeric.Localize(() => numeric.Text, this.vm, new Expression<Func<object>>[] { () => this.vm.Offset }, ValueConverters.FormatEngineeringNumber));

            // Each IsAvailable change calls SetAvailable, which switches the bottom constraint.
            disposables.Add(this.vm.AttachMethodUp(() => this.vm.IsAvailable, SetAvailable));
            disposables.Add((IDisposable)CommandBindingExtensions.BindCommand<ThemeSettingsItem>(incr_decr.LeftButton, this.vm.Decrease));
            disposables.Add((IDisposable)CommandBindingExtensions.BindCommand<ThemeSettingsItem>(incr_decr.RightButton, this.vm.Increase));
            // The stepper and the numeric field both follow the view model's IsEnabled.
            disposables.Add((IDisposable)incr_decr.AttachPropertyUp(() => incr_decr.IsEnabled, this.vm, () => this.vm.IsEnabled));
            disposables.Add((IDisposable)numeric.AttachPropertyUp(() => numeric.IsEnabled, this.vm, () => this.vm.IsEnabled));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Bindings are released only on explicit disposal, before the base view tears
                // down.
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Removes whichever bottom constraint is present, then adds the one matching the flag. The
        /// Contains checks let the first call, when neither is installed, and repeated calls with
        /// the same value both run without error. For example, going from true to false removes
        /// labelConstraint and adds incr_decrConstraint.
        /// </summary>
        private void SetAvailable(bool available)
        {
            if (Constraints.Contains(labelConstraint)) { RemoveConstraint(labelConstraint); }

            if (Constraints.Contains(incr_decrConstraint)) { RemoveConstraint(incr_decrConstraint); }

            AddConstraint(available ? labelConstraint : incr_decrConstraint);
        }
    }
}
