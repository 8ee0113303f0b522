/*
 * Builds a settings panel for choosing a spectrum logarithmic unit, bound to a
 * SpectrumLogarithmicUnitOptionViewModel. The constructor lays out a localized caption, a grid
 * selector over the view model's units, and two stepper inputs, one for an arbitrary dB value and
 * one for a dBm value, then wires the bindings. Each input is a RangeInputView centred inside a
 * transparent button that ScrollButtons wraps, and the left and right buttons run the view model's
 * decrease and increase commands. Changes to view-model properties drive enablement, visibility
 * and the formatted display text. Every subscription, binding and child view goes into one
 * CompositeDisposable, which is released when the view is disposed.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Spectrum.Options;
using Velbebex.MVVM.Base;
using Velbebex.Common.Types.Engineering;

namespace SerialDecodingViews
{
    sealed partial class LogarithmicUnitView : NSView
    {
        /// <summary>
        /// Supplied once at construction; every binding, command and handler here reads from this
        /// instance.
        /// </summary>
        readonly SpectrumLogarithmicUnitOptionViewModel _viewModel;

        CollectionGridView<SpectrumLogarithmicUnitOptionViewModel> _unitSelector;
        ScrollButtons _customDbButtons;
        RangeInputView<SpectrumLogarithmicUnitOptionViewModel> _customDbTextField;
        ScrollButtons _dbmButtons;
        RangeInputView<SpectrumLogarithmicUnitOptionViewModel> _dbmTextField;

        /// <summary>
        /// Owns every child view, subscription and binding created by this view, and is disposed
        /// only from Dispose(true).
        /// </summary>
        readonly CompositeDisposable _cd = new CompositeDisposable();
        /// <summary>
        /// Holds the current display-text binding for the arbitrary dB input; assigning a new one
        /// disposes the previous one, so only the latest stays live.
        /// </summary>
        readonly SerialDisposable _customDbLocalization = new SerialDisposable();
        readonly SerialDisposable _dbmLocalization = new SerialDisposable();

        /// <summary>
        /// InitialiseUI must run before Setup, because it assigns the selector, the button groups
        /// and both text fields that Setup binds to.
        /// </summary>
        public LogarithmicUnitView(SpectrumLogarithmicUnitOptionViewModel viewModel)
        {
            _viewModel = viewModel;
            InitialiseUI();
            Setup();
        }

        void InitialiseUI()
        {
            var descLabel = CreateDescLabel();
            _unitSelector = CreateUnitSelector();
            _customDbButtons = CreateArbitraryDbInput();
            _dbmButtons = CreateDbmInput();

            AddSubview(descLabel);
            AddSubview(_unitSelector);
            AddSubview(_customDbButtons);
            AddSubview(_dbmButtons);

            // The caption is pinned to the top at a fixed height of 15, and the selector sits 5
            // below it across the full width. Both stepper groups get identical top, left, height
            // (22) and bottom constraints, so they occupy the same frame. Their right edge uses a
            // multiplier read from ConstantTable instead of 1. Pinning their bottoms to this view
            // makes the content define the view's height.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(descLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(descLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(descLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(descLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 15),

                NSLayoutConstraint.Create(_unitSelector, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_unitSelector, NSLayoutAttribute.Top, NSLayoutRelation.Equal, descLabel, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_unitSelector, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(_customDbButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_customDbButtons, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _unitSelector, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_customDbButtons, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, ConstantTable.GetSingle(27), 0),
                NSLayoutConstraint.Create(_customDbButtons, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(_customDbButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),

                NSLayoutConstraint.Create(_dbmButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_dbmButtons, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _unitSelector, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_dbmButtons, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, ConstantTable.GetSingle(27), 0),
                NSLayoutConstraint.Create(_dbmButtons, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(_dbmButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        NSView CreateDescLabel()
        {
            var view = new ThemedTextField2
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
            _cd.Add(view.Localize("Spectrum.LogarithmicUnit"));
            _cd.Add(view);
            return view;
        }

        CollectionGridView<SpectrumLogarithmicUnitOptionViewModel> CreateUnitSelector()
        {
            // The grid takes CurrentScaleUnit as its selected item and ScaleUnitsCollection as its
            // items, so choosing a cell writes the unit back through the view model.
            var view = new CollectionGridView<SpectrumLogarithmicUnitOptionViewModel>(_viewModel, vm => vm.CurrentScaleUnit, vm => vm.ScaleUnitsCollection, null, null, default(BindingMode), true, 2, null, -1, -1);
            view.TranslatesAutoresizingMaskIntoConstraints = false;

            _cd.Add(view);
            return view;
        }

        ScrollButtons CreateArbitraryDbInput()
        {
            // Bound to ArbitraryDbValue within ArbitraryDbRange. It is stored in a field so that
            // Setup and the change handlers can reach it after this method returns.
            _customDbTextField = new RangeInputView<SpectrumLogarithmicUnitOptionViewModel>(_viewModel, vm => vm.ArbitraryDbValue, vm => vm.ArbitraryDbRange, 3, null)
            {
                IsPopupEnabled = true,
                IsEnabled = true,
                TranslatesAutoresizingMaskIntoConstraints = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFontMedium
            };
            _cd.Add(_customDbTextField);

            var button = new NSButton
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = string.Empty,
                Transparent = true
            };
            // Placing the text field inside an untitled, transparent button lets a click anywhere
            // on the button's area raise Activated.
            button.AddSubview(_customDbTextField);
            button.AddConstraints(CreateCentredConstraints(_customDbTextField, button));

            // Each button activation refreshes the text field, but only while arbitrary dB is the
            // selected mode. Disposing the subscription through _cd removes the Activated handler.
            _cd.Add(Observable.FromEventPattern<EventHandler, EventArgs>(h => button.Activated += h, h => button.Activated -= h)
                .Subscribe(_ =>
                {
                    if (_viewModel.IsArbitraryDbSelected)
                        _customDbTextField.Refresh();
                }));

            // Wraps the button with 16-wide side buttons; their commands are bound later, in
            // Setup.
            var view = new ScrollButtons(button, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = 16
            };
            view.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            view.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

            _cd.Add(view);
            return view;
        }

        ScrollButtons CreateDbmInput()
        {
            // Same construction as the arbitrary dB input, but bound to DbmValue within DbmRange.
            _dbmTextField = new RangeInputView<SpectrumLogarithmicUnitOptionViewModel>(_viewModel, vm => vm.DbmValue, vm => vm.DbmRange, 3, null)
            {
                IsPopupEnabled = true,
                IsEnabled = true,
                TranslatesAutoresizingMaskIntoConstraints = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFontMedium
            };
            _cd.Add(_dbmTextField);

            var button = new NSButton
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = string.Empty,
                Transparent = true
            };
            button.AddSubview(_dbmTextField);
            button.AddConstraints(CreateCentredConstraints(_dbmTextField, button));

            // Refreshes the dBm field on activation only while IsDbmSelected is true.
            _cd.Add(Observable.FromEventPattern<EventHandler, EventArgs>(h => button.Activated += h, h => button.Activated -= h)
                .Subscribe(_ =>
                {
                    if (_viewModel.IsDbmSelected)
                        _dbmTextField.Refresh();
                }));

            var view = new ScrollButtons(button, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = 16
            };
            view.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            view.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

            _cd.Add(view);
            return view;
        }

        /// <summary>
        /// Keeps inner within outer's edges while allowing it to be smaller, and centres it on both
        /// axes; for example, a 60-wide field in a 100-wide button sits 20 in from each side.
        /// </summary>
        static NSLayoutConstraint[] CreateCentredConstraints(NSView inner, NSView outer)
        {
            return new[]
            {
                NSLayoutConstraint.Create(inner, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, outer, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(inner, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, outer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(inner, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, outer, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(inner, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, outer, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(inner, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, outer, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(inner, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, outer, NSLayoutAttribute.CenterY, 1, 0)
            };
        }

        protected override void Dispose(bool disposing)
        {
            // On the finalizer path (disposing false), the managed subscriptions are left alone
            // and only the base cleanup runs.
            if (disposing) _cd.Dispose();
            base.Dispose(disposing);
        }

        void Setup()
        {
            // The serial slots are registered first, so whichever localization each one holds at
            // disposal time is released with the view.
            _cd.Add(_customDbLocalization);
            _cd.Add(_dbmLocalization);
            _cd.Add(_viewModel.AttachMethodUp(() => _viewModel.ArbitraryDbValue, ApplyArbitraryDbValue));
            _cd.Add(_viewModel.AttachMethodUp(() => _viewModel.IsDbmSelected, ApplyIsDbmSelected));
            _cd.Add(_viewModel.AttachMethodUp(() => _viewModel.IsCustomValueEnabled, ApplyIsCustomValueEnabled));
            _cd.Add(_viewModel.AttachMethodUp(() => _viewModel.IsEnabled, ApplyIsEnabled));
            // Right buttons increase and left buttons decrease, for both the arbitrary dB value
            // and the dBm value.
            _cd.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_customDbButtons.RightButton, _viewModel.IncreaseArbitraryDb));
            _cd.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_customDbButtons.LeftButton, _viewModel.DecreaseArbitraryDb));
            _cd.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_dbmButtons.RightButton, _viewModel.IncreaseDbm));
            _cd.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_dbmButtons.LeftButton, _viewModel.DecreaseDbm));
            // Adds a display-text binding for the arbitrary input straight to _cd. Later rebuilds
            // from ApplyArbitraryDbValue go into the separate serial slot.
            LocalizeValue(_customDbTextField, () => _viewModel.ArbitraryDbValue);
            _cd.Add(_viewModel.AttachMethodUp(() => _viewModel.DbmValue, ApplyDbmValue));
            _cd.Add(_viewModel.AttachMethodUp(() => _viewModel.IsArbitraryDbSelected, ApplyIsArbitraryDbSelected));
            LocalizeValue(_dbmTextField, () => _viewModel.DbmValue);
            // These calls push the current view-model state into the controls once, covering state
            // that existed before any change notification arrives.
            ApplyIsCustomValueEnabled(_viewModel.IsCustomValueEnabled);
            ApplySelected();
            ApplyIsEnabled(_viewModel.IsEnabled);
        }

        void LocalizeValue(RangeInputView<SpectrumLogarithmicUnitOptionViewModel> input, Expression<Func<object>> value)
        {
            // Localize formats the listed view-model value with FormatEngineeringNumber into the
            // input's DisplayText; the returned IDisposable ends that binding and is kept in _cd.
            _cd.Add(input.Localize(() => input.DisplayText, _viewModel, new[] { value }, ValueConverters.FormatEngineeringNumber));
        }

        IDisposable CreateValueLocalization(RangeInputView<SpectrumLogarithmicUnitOptionViewModel> input, Expression<Func<object>> value)
        {
            // Builds the same binding as LocalizeValue but returns it, so the caller can place it
            // in a SerialDisposable instead of the permanent collection.
            return input.Localize(() => input.DisplayText, _viewModel, new[] { value }, ValueConverters.FormatEngineeringNumber);
        }

        void ApplyArbitraryDbValue(EngineeringNumber value)
        {
            // Each change of ArbitraryDbValue rebuilds the display binding, and replacing the
            // slot's content disposes the binding it held before.
            _customDbLocalization.Disposable = CreateValueLocalization(_customDbTextField, () => _viewModel.ArbitraryDbValue);
        }

        void ApplyDbmValue(EngineeringNumber value)
        {
            // Rebuilds the dBm display binding on each DbmValue change through the dBm serial
            // slot.
            _dbmLocalization.Disposable = CreateValueLocalization(_dbmTextField, () => _viewModel.DbmValue);
        }

        /// <summary>
        /// Both selection handlers ignore their flag and re-evaluate through ApplySelected, so the
        /// result depends on the view model's state at the time of the call.
        /// </summary>
        void ApplyIsArbitraryDbSelected(bool flag)
        {
            ApplySelected();
        }

        void ApplyIsDbmSelected(bool flag)
        {
            ApplySelected();
        }

        void ApplyIsEnabled(bool flag)
        {
            _unitSelector.IsActive = flag;
            // The unit selector follows the flag, but the custom inputs re-read
            // IsCustomValueEnabled from the view model rather than using the flag.
            ApplyIsCustomValueEnabled(_viewModel.IsCustomValueEnabled);
        }

        void ApplyIsCustomValueEnabled(bool flag)
        {
            // When the flag is false, both button groups are disabled and both text fields are
            // hidden, while the groups themselves stay visible.
            _customDbButtons.IsEnabled = flag;
            _customDbTextField.IsEnabled = flag;
            _customDbTextField.Hidden = !flag;
            _dbmButtons.IsEnabled = flag;
            _dbmTextField.IsEnabled = flag;
            _dbmTextField.Hidden = !flag;
        }
    }
}
