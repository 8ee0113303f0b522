/*
 * Shows a caption and, beneath it, the pre-trigger value held inside a ScrollButtons control. The
 * control's right and left buttons send the view model's next and previous commands. Views are
 * built first, then bound, then the view model is invalidated. Every child view and binding goes
 * into one CompositeDisposable, which Dispose releases. The value text goes through the
 * engineering-number converter, and the steppers' enabled state follows IsAvailable.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.Triggers.Properties;

namespace SerialDecodingViews
{
    /// <summary>
    /// Caption above the pre-trigger percentage and its two step buttons; the steppers follow the
    /// view model's IsAvailable.
    /// </summary>
    public class PreTriggerView : NSView
    {
        private readonly TriggerPreTriggerViewModel _viewModel;
        /// <summary>
        /// Owns the label, the value field, the stepper and every binding, so one Dispose releases
        /// them all together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private ThemedTextField2 _label;
        private ThemedTextField2 _value;
        private ScrollButtons _stepper;

        public PreTriggerView(TriggerPreTriggerViewModel viewModel)
        {
            _viewModel = viewModel;
            CreateViews();
            BindViews();
            // Runs after BindViews, so the bindings exist when the view model is invalidated.
            _viewModel.Invalidate();
        }

        private void CreateViews()
        {
            _label = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium
            };
            // Centred, read-only value text. It is not added as a subview directly; the stepper
            // hosts it.
            _value = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                Font = AppFonts.SystemFontMedium
            };
            _disposables.Add(_label);
            _disposables.Add(_value);

            // The value field goes into the stepper through a ConstrainedContainerView, so only
            // _label and _stepper are direct subviews.
            _stepper = new ScrollButtons(new ConstrainedContainerView(_value) { TranslatesAutoresizingMaskIntoConstraints = false }, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = 20
            };
            _stepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _stepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            _disposables.Add(_stepper);

            AddSubview(_label);
            AddSubview(_stepper);
            // The caption is pinned top-left and may be narrower than the view. The stepper sits 5
            // points below it, full width and a fixed 22 points high, and closes the bottom. So
            // the view's height is the caption's height plus 27; a 17-point caption gives 44.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_stepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_stepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_stepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_stepper, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_stepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22)
            });
        }

        private void BindViews()
        {
            _disposables.Add(_label.Localize("Triggers.PreTrigger"));
            // The text is PreTrigger formatted by FormatEngineeringNumber; the expression array
            // names the property the text depends on.
            _disposables.Add(_value.Localize(() => _value.StringValue, _viewModel, new Expression<Func<object>>[] { () => _viewModel.PreTrigger }, ValueConverters.FormatEngineeringNumber));
            // Right button sends NextPreTrigger, left button PreviousPreTrigger.
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_stepper.RightButton, _viewModel.NextPreTrigger));
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_stepper.LeftButton, _viewModel.PreviousPreTrigger));
            // The stepper's IsEnabled is driven by the view model's IsAvailable.
            _disposables.Add(_stepper.AttachPropertyUp(() => _stepper.IsEnabled, _viewModel, () => _viewModel.IsAvailable));
        }

        protected override void Dispose(bool disposing)
        {
            // Children and bindings are released only on an explicit dispose, not on a finalizer
            // pass.
            if (disposing)
                _disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
