/*
 * Shows an integer advanced option as a value field centred inside a transparent button, flanked
 * by stepper buttons that run the view model's previous and next value commands. The constructor
 * builds the controls, wires the bindings, then invalidates the view model. Clicking the button
 * refreshes the field, and every binding is held in one disposable set that is released on
 * disposal.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.Common.Types;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace SerialDecodingViews
{
    public class IntegerOptionView : AdvancedOptionViewBase
    {
        #region Constructor

        public IntegerOptionView(IntegerAdvancedOptionViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindView();
            // Runs only after BindView, so the bindings made there already exist when the view
            // model is invalidated.
            _viewModel.Invalidate();
        }

        #endregion

        #region Controls

        private readonly IntegerAdvancedOptionViewModel _viewModel;
        private RangeInputView<IntegerAdvancedOptionViewModel> _valueInput;
        private NSButton _buttonView;
        private StepperView _scrollButtons;
        /// <summary>
        /// Owns the value input and every binding subscription, and is disposed once in
        /// Dispose(true).
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// The value input is centred in the button with at least 2 points of side inset, and its
        /// inequality constraints let it be smaller than the button. The stepper's width equals
        /// this view's width plus 1 point.
        /// </summary>
        private void InitializeComponent()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;
            _buttonView = new NSButton
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Transparent = true
            };
            _valueInput = new RangeInputView<IntegerAdvancedOptionViewModel>(_viewModel, _vm => _vm.CurrentValue,
                _vm => _vm.Range, 3, null)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsBordered = false,
                TextAlignment = NSTextAlignment.Center,
                IsPopupEnabled = false,
                IsEnabled = true,
                IsBezeled = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFontMedium
            };
            _disposables.Add(_valueInput);
            _buttonView.AddSubview(_valueInput);

            // Layout customisation
            _buttonView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_valueInput,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.GreaterThanOrEqual,
                    _buttonView,
                    NSLayoutAttribute.Top,
                    1.0f,
                    0.0f),
                NSLayoutConstraint.Create(_valueInput,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.GreaterThanOrEqual,
                    _buttonView,
                    NSLayoutAttribute.Left,
                    1.0f,
                    2.0f),
                NSLayoutConstraint.Create(_valueInput,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual,
                    _buttonView,
                    NSLayoutAttribute.Right,
                    1.0f,
                    -2.0f),
                NSLayoutConstraint.Create(_valueInput,
                    NSLayoutAttribute.Bottom,
                    NSLayoutRelation.LessThanOrEqual,
                    _buttonView,
                    NSLayoutAttribute.Bottom,
                    1.0f,
                    0.0f),
                NSLayoutConstraint.Create(_valueInput,
                    NSLayoutAttribute.CenterX,
                    NSLayoutRelation.Equal,
                    _buttonView,
                    NSLayoutAttribute.CenterX,
                    1.0f,
                    0.0f),
                NSLayoutConstraint.Create(_valueInput,
                    NSLayoutAttribute.CenterY,
                    NSLayoutRelation.Equal,
                    _buttonView,
                    NSLayoutAttribute.CenterY,
                    1.0f,
                    0.0f)
            });

            _scrollButtons = new ScrollButtons(_buttonView, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = 25
            };
            _scrollButtons.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _scrollButtons.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            SetDisplayedView(_scrollButtons);

            AddConstraint(NSLayoutConstraint.Create(_scrollButtons,
                NSLayoutAttribute.Width,
                NSLayoutRelation.Equal,
                this,
                NSLayoutAttribute.Width,
                1.0f,
                1.0f));
        }

        #endregion

        #region View

        private void BindView()
        {
            // The text shows CurrentValue formatted as an engineering number and is refreshed
            // whenever CurrentValue changes.
            _disposables.Add(_valueInput.Localize(() => _valueInput.Text, _viewModel,
                new Expression<Func<object>>[] { () => _viewModel.CurrentValue },
                ValueConverters.FormatEngineeringNumber));

            // Actions
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_scrollButtons.LeftButton, _viewModel.PreviousValue));
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_scrollButtons.RightButton, _viewModel.NextValue));
            // This is a plain event subscription outside the disposable set, so Dispose removes it
            // explicitly.
            _buttonView.Activated += ValueActivatedHandler;
        }

        #endregion

        #region Events

        private void ValueActivatedHandler(object sender, EventArgs e)
        {
            _valueInput.Refresh();
        }

        #endregion

        #region Shutdown

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is detached before the disposables are released, so a late click
                // cannot refresh a disposed input.
                _buttonView.Activated -= ValueActivatedHandler;
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
