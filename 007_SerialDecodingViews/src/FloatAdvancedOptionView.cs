/*
 * Edits a floating-point advanced option. A number field sits inside a transparent button, and
 * that button is wrapped in a pair of arrow buttons that step the value. The constructor must run
 * Init before BindSelectLabel, because binding reads the field, the container and the arrows that
 * Init creates. The field shows the view model's CurrentValue formatted as an engineering number,
 * the arrows run the Previous and Next commands, and a click on the container refreshes the field.
 * Every binding and the field are collected in one composite disposable that is released on
 * dispose.
 */
using AppKit;
using Foundation;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using System.Reactive.Disposables;
using Velbebex.MVVM.Cocoa;
using System;
using System.Linq.Expressions;

namespace SerialDecodingViews
{
    public class FloatAdvancedOptionView : AdvancedOptionViewBase
    {
        readonly FloatAdvancedOptionViewModel _vm;
        /// <summary>
        /// This transparent button is the clickable container of the field, and its Activated event
        /// drives HandleClick.
        /// </summary>
        NSButton _SelectValueContainerView;
        RangeInputView<FloatAdvancedOptionViewModel> _SelectValue;
        ScrollButtons _SelectLabel;
        readonly CompositeDisposable _disposable = new CompositeDisposable();

        public FloatAdvancedOptionView(FloatAdvancedOptionViewModel vm)
            : base(vm)
        {
            _vm = vm;
            Init();
            BindSelectLabel();
        }

        void Init()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            _SelectValueContainerView = new NSButton()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Transparent = true,
            };

            _SelectValue = new RangeInputView<FloatAdvancedOptionViewModel>(_vm, _vm => _vm.CurrentValue, _vm => _vm.Range, 3, _vm.PredefinedValues)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsBordered = false,
                TextAlignment = NSTextAlignment.Center,
                IsPopupEnabled = false,
                IsEnabled = true,
                IsBezeled = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFont,
            };
            // The field must be a subview of the container before constraints relating the two can
            // be added to the container.
            _SelectValueContainerView.AddSubview(_SelectValue);
            _disposable.Add(_SelectValue);
            // The field matches the container's height and is centered vertically, so it fills the
            // container top to bottom. Horizontally it starts at least 2 points in from the left,
            // and its right edge may reach up to 76 points past the container's right edge.
            _SelectValueContainerView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_SelectValue, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, _SelectValueContainerView, NSLayoutAttribute.Top, 1f, 0f),
                NSLayoutConstraint.Create(_SelectValue, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, _SelectValueContainerView, NSLayoutAttribute.Left, 1f, 2f),
                NSLayoutConstraint.Create(_SelectValue, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, _SelectValueContainerView, NSLayoutAttribute.Right, 1f, (nfloat)76),
                NSLayoutConstraint.Create(_SelectValue, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, _SelectValueContainerView, NSLayoutAttribute.Bottom, 1f, 0f),
                NSLayoutConstraint.Create(_SelectValue, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _SelectValueContainerView, NSLayoutAttribute.CenterY, 1f, 0f),
                NSLayoutConstraint.Create(_SelectValue, NSLayoutAttribute.Height, NSLayoutRelation.Equal, _SelectValueContainerView, NSLayoutAttribute.Height, 1f, 0f)
            });

            _SelectLabel = new ScrollButtons(_SelectValueContainerView, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = 20,
            };
            _SelectLabel.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _SelectLabel.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            SetDisplayedView(_SelectLabel);

            // Keeps the arrows' right edge 27 points in from this view's right edge; the
            // multiplier argument here is 1 and the constant -27.
            AddConstraint(NSLayoutConstraint.Create(_SelectLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, -27));
        }

        void BindSelectLabel()
        {
            // The field's text comes from CurrentValue passed through FormatEngineeringNumber,
            // with CurrentValue listed as the expression the text is derived from.
            _disposable.Add(_SelectValue.Localize(() => _SelectValue.Text, _vm, new Expression<Func<object>>[] { () => _vm.CurrentValue }, ValueConverters.FormatEngineeringNumber));

            // The right arrow steps forward with Next and the left arrow steps back with Previous,
            // and each command binding is kept for disposal.
            _disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_SelectLabel.RightButton, _vm.Next));
            _SelectValueContainerView.Activated += HandleClick;
            _disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_SelectLabel.LeftButton, _vm.Previous));
        }

        /// <summary>
        /// Asks the field to refresh itself whenever the container button is clicked.
        /// </summary>
        void HandleClick(object obj, EventArgs ev)
        {
            _SelectValue.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
