/*
 * Shows an engineering value from a view model as clickable text that opens a popup calculator
 * with a keypad, magnitude buttons and a vertical slider. The value and range properties are found
 * by reflection from two expressions and re-read on the main scheduler when the view model reports
 * a change. Keypad clicks become string tokens for a reactor whose value and unit events redraw
 * the popup, while slider moves write straight to the view model. The popup is built on first
 * opening, closing it runs DoCalc, and one CompositeDisposable releases the subscriptions and
 * controls in Dispose.
 */
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Engineering;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.Services.PopupService;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    /// <summary>
    /// Generic over the view-model type so both property expressions are typed against it;
    /// ViewModelBase supplies the WhenPropertyChanged, WhenErrorsChanged and GetErrors members this
    /// view listens to.
    /// </summary>
    public class RangeInputView<T> : NSView where T : ViewModelBase
    {
        /// <summary>
        /// Range property taken from the limit expression's member; it stays null if that body is
        /// not a property access, and InitialiseMinMaxValue reads it again on every range change.
        /// </summary>
        private readonly PropertyInfo _minMaxProperty;

        /// <summary>
        /// Value and unit of the entry being typed, filled from the reactor's ValueChanged and
        /// UnitChanged events and laid out side by side in _calcRow.
        /// </summary>
        private readonly ThemedTextField2 _valueText;
        private readonly ThemedTextField2 _unitText;
        /// <summary>
        /// Text shown inside the main button while the popup is closed; Text, DisplayText and the
        /// styling properties below all pass through to it.
        /// </summary>
        private readonly ThemedTextField2 _displayValue;
        /// <summary>
        /// Borderless, untitled button stretched over the whole view; its Activated event is what
        /// opens the popup.
        /// </summary>
        private readonly NSButton _mainButton;

        /// <summary>
        /// Popup parts, created by PopulateCalcArea or PopulateButtons on first opening and null
        /// before then, which is why InitialiseMinMaxValue and OnCultureChanged check them for
        /// null.
        /// </summary>
        private ThemedView _calcRow;
        private NSView _calcComponents;
        private ThemedView _calcArea;
        private NSView _inputButtons;
        private NSView _magnitudeButtons;
        private NSView _rangeArea;

        /// <summary>
        /// Labels above and below the slider showing the range maximum and minimum.
        /// </summary>
        private ThemedTextField2 _rangeMax;
        private ThemedTextField2 _rangeMin;

        /// <summary>
        /// Back button, four magnitude buttons, ten digit buttons and the sign and decimal buttons,
        /// all built in PopulateButtons.
        /// </summary>
        private ThemedButton3 _buttonBack;
        private ThemedButton3 _buttonMag0;
        private ThemedButton3 _buttonMag1;
        private ThemedButton3 _buttonMag2;
        private ThemedButton3 _buttonMag3;
        private ThemedButton3 _button0;
        private ThemedButton3 _button1;
        private ThemedButton3 _button2;
        private ThemedButton3 _button3;
        private ThemedButton3 _button4;
        private ThemedButton3 _button5;
        private ThemedButton3 _button6;
        private ThemedButton3 _button7;
        private ThemedButton3 _button8;
        private ThemedButton3 _button9;
        private ThemedButton3 _buttonMinus;
        private ThemedButton3 _buttonSeparator;
        /// <summary>
        /// Vertical slider spanning _limit; it is built with the popup, so SetValueFromViewModel
        /// moves it only when it exists.
        /// </summary>
        private ThemedSlider _slider;
        /// <summary>
        /// Grid of collection items shown in place of the range area; created only when a
        /// collection is passed in.
        /// </summary>
        private DataTableView<ViewModelBase> _sourceTable;
        /// <summary>
        /// Starts true; together with _collection it decides whether the range area shows, which
        /// happens only when read-only and without a collection.
        /// </summary>
        private bool _isReadOnly = true;
        /// <summary>
        /// True only when the range has a negative minimum and a positive maximum; drives the
        /// visibility of the ± button.
        /// </summary>
        private bool _allowsNegative;
        /// <summary>
        /// Name of the value property, used to match error notifications and to look up
        /// _valuePropertyInfo.
        /// </summary>
        private string _propertyName;
        private readonly ISynchronizedCollection<ViewModelBase> _collection;
        /// <summary>
        /// Width of the magnitude column, kept so OnReactorUnitChanged can collapse it to zero when
        /// there are no magnitudes.
        /// </summary>
        private NSLayoutConstraint _magnitudeWidth;
        /// <summary>
        /// Popup manager that shows _calcArea and raises the key and close events this view
        /// subscribes to.
        /// </summary>
        private MacPopupWindowManager _bandPopup;
        /// <summary>
        /// Kept so PopupIsAbove can swap in new positions after construction.
        /// </summary>
        private MacPopupSettings _popupSettings;
        /// <summary>
        /// Resolved from the IoC container when each instance is created; _localizer is static, so
        /// it is resolved once per closed generic type and shared by all views of that type.
        /// </summary>
        private readonly ISynchronizer _synchronized = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private static Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
        /// <summary>
        /// Created by InitialiseReactor during the first popup build; calls that can run earlier
        /// use ?. on it.
        /// </summary>
        private IReactor _reactor;
        /// <summary>
        /// Both expressions are kept for the reactor, which is created later than the constructor.
        /// </summary>
        private readonly Expression<Func<T, EngineeringNumber>> _getPropertyExpression;
        private readonly Expression<Func<T, Range<EngineeringNumber>>> _getLimitPropertyExpression;
        private T _viewModel;
        /// <summary>
        /// Last range read from the view model; null until InitialiseMinMaxValue finds a
        /// Range&lt;EngineeringNumber&gt;.
        /// </summary>
        private Range<EngineeringNumber> _limit;
        /// <summary>
        /// Cached value from the view model; null until SetValueFromViewModel has read one.
        /// </summary>
        private EngineeringNumber _value;
        /// <summary>
        /// Value property looked up by name on the view model's runtime type.
        /// </summary>
        private PropertyInfo _valuePropertyInfo;
        /// <summary>
        /// Together with IsEnabled, decides whether a click on the main button opens the popup.
        /// </summary>
        private bool _isPopupEnabled;
        /// <summary>
        /// Set from the range when its smallest absolute step is a whole number; it hides the
        /// decimal separator and makes DoCalc round on close.
        /// </summary>
        private bool _isIntegerOnly;
        /// <summary>
        /// Owns every subscription, the popup manager, the reactor and the themed controls;
        /// disposed once in Dispose.
        /// </summary>
        private readonly CompositeDisposable _compositeSubscriptions = new CompositeDisposable();
        private const ThemeArgs ErrorTextForeground = ThemeArgs.TextBoxErrorForeground;
        private const ThemeArgs MaxMinTextForeground = ThemeArgs.TextBoxValueForeground;
        /// <summary>
        /// Supplies the precision used for range labels and handed to the reactor, and the
        /// formatted value used in DoCalc.
        /// </summary>
        private readonly INumberFormatSiDecimalPlaces _numberFormat;
        /// <summary>
        /// Only records the last value given to PopupIsAbove; the constructor's positions stay in
        /// force until that setter runs.
        /// </summary>
        private bool _popupIsAbove = true;

        /// <summary>
        /// Layout and input constants read from ConstantTable once per closed generic type.
        /// </summary>
        private static readonly nfloat ButtonSpacing = (nfloat)ConstantTable.c(93);
        private static readonly int ButtonSize = ConstantTable.a(53);
        private static readonly int BackButtonHeight = ConstantTable.a(43);
        private static readonly int TableCellSize = ConstantTable.a(97);
        private static readonly int PopupOffset = ConstantTable.a(154);
        /// <summary>
        /// Key events whose modifier flags overlap this mask are ignored by both key handlers.
        /// </summary>
        private static readonly long ModifierMask = ConstantTable.a(116);
        /// <summary>
        /// Divisors of the slider span used by ChangeValue; which one applies depends on the sign
        /// of the scroll delta.
        /// </summary>
        private static readonly float FineStepDivisor = ConstantTable.c(61);
        private static readonly float CoarseStepDivisor = ConstantTable.c(90);
        private static readonly float BackIconWidth = ConstantTable.c(91);
        private static readonly float BackIconHeight = ConstantTable.c(92);
        private static readonly float MagnitudeTextPadding = ConstantTable.c(82);
        /// <summary>
        /// Largest gap between the smallest step and its nearest whole number that still counts as
        /// integer-only.
        /// </summary>
        private static readonly double IntegerTolerance = ConstantTable.d(28);

        /// <summary>
        /// Shows the value with the given number of decimal places.
        /// </summary>
        public RangeInputView(T viewModel, Expression<Func<T, EngineeringNumber>> getPropertyExpression,
            Expression<Func<T, Range<EngineeringNumber>>> getLimitPropertyExpression,
            int decimalPlaces,
            ISynchronizedCollection<ViewModelBase> collection = null)
            : this(viewModel, getPropertyExpression, getLimitPropertyExpression,
                NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => decimalPlaces, string.Empty), collection)
        {
        }

        /// <summary>
        /// Wires the view in a fixed order: store the arguments, subscribe to culture changes,
        /// resolve and read the range, subscribe to range and value changes, then build the display
        /// and the popup plumbing. The popup content itself is built later, on first opening.
        /// </summary>
        public RangeInputView(T viewModel, Expression<Func<T, EngineeringNumber>> getPropertyExpression,
            Expression<Func<T, Range<EngineeringNumber>>> getLimitPropertyExpression,
            INumberFormatSiDecimalPlaces numberFormat,
            ISynchronizedCollection<ViewModelBase> collection = null)
        {
            this._viewModel = viewModel;
            _getPropertyExpression = getPropertyExpression;
            this._getLimitPropertyExpression = getLimitPropertyExpression;
            this._numberFormat = numberFormat;
            this._collection = collection;

            // Culture changes reset the reactor and redraw the range labels; ObserveOn moves the
            // handler onto the main scheduler because it touches AppKit views.
            _compositeSubscriptions.Add(_localizer.CultureChanged
                .ObserveOn(_synchronized.MainScheduler)
                .Subscribe(OnCultureChanged));

            // Accepts both x => x.Range, whose body is a MemberExpression, and a body wrapped in a
            // conversion node, whose operand holds the member.
            var limitExpression = getLimitPropertyExpression.Body as MemberExpression ??
                                  (getLimitPropertyExpression.Body as UnaryExpression)?.Operand as MemberExpression;
            _minMaxProperty = limitExpression?.Member as PropertyInfo;

            // Reads the range once now so _limit, _isIntegerOnly and _allowsNegative are ready
            // before the popup is first built.
            _synchronized.InvokeOnMainThread(InitialiseMinMaxValue);

            // Only notifications naming the range property pass; the filter reads
            // _minMaxProperty.Name, so the limit expression has to name a property.
            _compositeSubscriptions.Add(_viewModel.WhenPropertyChanged
               .Where(x => x.Equals(_minMaxProperty.Name))
               .ObserveOn(_synchronized.MainScheduler)
               .Subscribe(OnMinMaxValueChanged));

            // Same unwrapping as for the limit expression, for either a plain or a converted
            // member access.
            var valueExpression = getPropertyExpression.Body as MemberExpression ??
                                  (getPropertyExpression.Body as UnaryExpression)?.Operand as MemberExpression;
            if (valueExpression?.Member is PropertyInfo valueProperty)
            {
                _propertyName = valueProperty.Name;
            }

            // The value expression has to resolve to a property, otherwise _propertyName stays
            // null and GetProperty, which rejects a null name, throws here.
            _valuePropertyInfo = _viewModel.GetType().GetProperty(_propertyName);

            // Value changes refresh _value and the slider position on the main scheduler.
            _compositeSubscriptions.Add(_viewModel.WhenPropertyChanged
               .Where(x => x.Equals(_valuePropertyInfo.Name))
               .ObserveOn(_synchronized.MainScheduler)
               .Subscribe(OnValueChanged));

            // Value and unit fields are right-aligned, read-only, single-line and borderless; they
            // are added to _calcRow only when the popup is built.
            this._valueText = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Editable = false,
                UsesSingleLineMode = true,
                TextTheme = ThemeArgs.TextBoxValueForeground,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Right,
                Bordered = false,
                Font = AppFonts.CalculatorFont
            };

            this._unitText = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Editable = false,
                UsesSingleLineMode = true,
                TextTheme = ThemeArgs.TextBoxValueForeground,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Right,
                Bordered = false,
                Font = AppFonts.CalculatorFont
            };

            // No alignment is set here; TextAlignment and the other pass-through properties
            // restyle this field.
            this._displayValue = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Editable = false,
                TextTheme = ThemeArgs.AdvancedMeasurementPinkyViolet1,
                DrawsBackground = false,
                UsesSingleLineMode = true
            };

            // Empty title and no border leave only _displayValue visible inside the button.
            _mainButton = new NSButton
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = string.Empty,
                Bordered = false,
                BezelStyle = NSBezelStyle.Rounded
            };

            #region Main Button

            AddSubview(_mainButton);

            // Pins the button to all four edges so the whole view is clickable.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_mainButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(_mainButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(_mainButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Right, 1f, 0),
                NSLayoutConstraint.Create(_mainButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Bottom, 1f, 0)
            });

            _mainButton.AddSubview(_displayValue);

            // The display field fills the button exactly.
            _mainButton.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_displayValue, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _mainButton, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(_displayValue, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _mainButton, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(_displayValue, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _mainButton, NSLayoutAttribute.Right, 1f, 0),
                NSLayoutConstraint.Create(_displayValue, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    _mainButton, NSLayoutAttribute.Bottom, 1f, 0)
            });

            #endregion Main Button

            #region Popup

            // Holder that _calcArea is added to at the end of PopulateCalcArea.
            _calcComponents = new NSView();

            // The default positions are anchored on this view; PopupIsAbove anchors on _mainButton
            // instead.
            var popupParent = new PopupParentAnchor(this);

            // Two positions in order: the view's bottom paired with the popup's top at an offset
            // of 4, then the view's centre paired with the popup's centre.
            _popupSettings = new MacPopupSettings
            {
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(popupParent, 0)
                    {
                        ParentRelation = PopupRelation.Bottom,
                        ChildRelation = PopupRelation.Top,
                        Offset = 4
                    },
                    new PopupPosition(popupParent, 0)
                    {
                        ParentRelation = PopupRelation.Center,
                        ChildRelation = PopupRelation.Center
                    }
                },
                ClosePopsDown = true,
                HasTitleBar = false,
                CanPopOut = false,
                CanLock = false
            };

            // Passes a function rather than _calcArea itself, because the area is still null here
            // and is built only on first opening.
            _bandPopup = new MacPopupWindowManager(_popupSettings, () => _calcArea);
            // Disposing the composite disposes the popup manager too.
            _compositeSubscriptions.Add(_bandPopup);

            // Plain event handler outside the composite, so Dispose detaches it explicitly.
            _mainButton.Activated += OnMainButtonActivate;

            // Every close or dismiss reported by the popup manager runs DoCalc; the parameterless
            // Action event is bridged to a Unit stream so the handler is removed on dispose.
            _compositeSubscriptions.Add(Observable
                .FromEvent<Action, Unit>(handler => () => handler(Unit.Default),
                    handler => _bandPopup.ClosedOrDismissed += handler,
                    handler => _bandPopup.ClosedOrDismissed -= handler)
                .Subscribe(_ => DoCalc()));

            #endregion Popup
        }

        /// <summary>
        /// Only stored; it is read when the popup is built and on each unit change to decide
        /// whether the range area shows, so a change takes effect at the next of those.
        /// </summary>
        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => _isReadOnly = value;
        }

        /// <summary>
        /// The enabled state lives on the main button; disabling also switches the display text to
        /// the disabled theme.
        /// </summary>
        public bool IsEnabled
        {
            get => _mainButton.Enabled;
            set
            {
                _mainButton.Enabled = value;
                _displayValue.TextTheme = value
                    ? ThemeArgs.AdvancedMeasurementPinkyViolet1
                    : ThemeArgs.TextBoxDisabledForeground;
            }
        }

        /// <summary>
        /// Lets the popup open even while IsEnabled is false; see OnMainButtonActivate.
        /// </summary>
        public bool IsPopupEnabled
        {
            get => _isPopupEnabled;
            set => _isPopupEnabled = value;
        }

        /// <summary>
        /// Nothing in this class writes it; it holds whatever text is assigned.
        /// </summary>
        public string Text
        {
            get => _displayValue.StringValue;
            set => _displayValue.StringValue = value;
        }

        /// <summary>
        /// Alias of Text.
        /// </summary>
        public string DisplayText
        {
            get => Text;
            set => Text = value;
        }

        /// <summary>
        /// Pass-through styling for the display field.
        /// </summary>
        public bool IsBezeled
        {
            get => _displayValue.Bezeled;
            set => _displayValue.Bezeled = value;
        }

        public bool HasBackground
        {
            get => _displayValue.DrawsBackground;
            set => _displayValue.DrawsBackground = value;
        }

        public bool IsBordered
        {
            get => _displayValue.Bordered;
            set => _displayValue.Bordered = value;
        }

        public NSTextAlignment TextAlignment
        {
            get => _displayValue.Alignment;
            set => _displayValue.Alignment = value;
        }

        public NSFont TextFont
        {
            get => _displayValue.Font;
            set => _displayValue.Font = value;
        }

        /// <summary>
        /// Rebuilds the popup positions, anchored on _mainButton, each time it is set. True pairs
        /// the button's bottom with the popup's top, false the button's top with the popup's
        /// bottom; both add a second position relating the button's centre to the popup's left edge
        /// with PopupOffset.
        /// </summary>
        public bool PopupIsAbove
        {
            get => _popupIsAbove;
            set
            {
                _popupIsAbove = value;
                var popupParent = new PopupParentAnchor(_mainButton);
                List<IPopupPosition> positions;
                if (!value)
                {
                    positions = new List<IPopupPosition>
                    {
                        new PopupPosition(popupParent, 0)
                        {
                            ParentRelation = PopupRelation.Top,
                            ChildRelation = PopupRelation.Bottom
                        },
                        new PopupPosition(popupParent, 0)
                        {
                            ParentRelation = PopupRelation.Center,
                            ChildRelation = PopupRelation.Left,
                            Offset = PopupOffset
                        }
                    };
                }
                else
                {
                    positions = new List<IPopupPosition>
                    {
                        new PopupPosition(popupParent, 0)
                        {
                            ParentRelation = PopupRelation.Bottom,
                            ChildRelation = PopupRelation.Top
                        },
                        new PopupPosition(popupParent, 0)
                        {
                            ParentRelation = PopupRelation.Center,
                            ChildRelation = PopupRelation.Left,
                            Offset = PopupOffset
                        }
                    };
                }

                _popupSettings.Positions = positions;
            }
        }

        /// <summary>
        /// Rounds the value through the number format when only whole steps are allowed.
        /// </summary>
        private void DoCalc()
        {
            // Ranges with a fractional smallest step keep the value as entered.
            if (!_isIntegerOnly)
            {
                return;
            }

            // Reads the view model if no change notification has filled the cache yet; the second
            // check covers a property that still holds no EngineeringNumber.
            if (_value == null)
            {
                SetValueFromViewModel();
            }

            if (_value == null)
            {
                return;
            }

            // Copies value and unit into a new number before formatting.
            var newValue = new EngineeringNumber(_value.Value, _value.Unit);

            // The format's formatted value replaces the numeric part while the original unit is
            // kept.
            var errorAdjusted = new EngineeringNumber(_numberFormat.GetFormattedValue(newValue), _value.Unit);

            // Written through reflection on the same property the view reads.
            _valuePropertyInfo.SetValue(_viewModel, errorAdjusted);
        }

        private void OnMainButtonActivate(object sender, EventArgs e)
        {
            // Returns only when both the popup and the view are disabled; a disabled view with
            // IsPopupEnabled true still opens.
            if (!_isPopupEnabled && !IsEnabled)
            {
                return;
            }

            // Built once on the first opening; later openings reuse the same area.
            if (_calcArea == null)
            {
                PopulateCalcArea();
            }

            // Each opening starts a new entry.
            _reactor.Reset(true);
            // Hands the click on to the popup manager, which shows _calcArea.
            _bandPopup.OnParentClick();
            // Key events are subscribed after opening; their subscriptions join the composite and
            // are released in Dispose.
            SubscribeKeyEvents();
        }

        /// <summary>
        /// Opens the calculator popup, building it first if needed.
        /// </summary>
        public void Refresh()
        {
            if (_calcArea == null)
            {
                PopulateCalcArea();
            }

            // Unlike OnMainButtonActivate there is no enabled check, so this opens the popup even
            // on a disabled view.
            _reactor.Reset(true);
            _bandPopup.OnParentClick();
            SubscribeKeyEvents();
        }

        /// <summary>
        /// Routes popup key presses to OnButtonMouseDown and releases to OnButtonMouseUp, which
        /// mirror them onto the keypad buttons.
        /// </summary>
        private void SubscribeKeyEvents()
        {
            _compositeSubscriptions.Add(Observable
                .FromEvent<NSEvent>(handler => _bandPopup.KeyDownEvent += handler,
                    handler => _bandPopup.KeyDownEvent -= handler)
                .Subscribe(OnButtonMouseDown));
            _compositeSubscriptions.Add(Observable
                .FromEvent<NSEvent>(handler => _bandPopup.KeyUpEvent += handler,
                    handler => _bandPopup.KeyUpEvent -= handler)
                .Subscribe(OnButtonMouseUp));
        }

        /// <summary>
        /// The name argument is unused because the stream was already filtered to the range
        /// property.
        /// </summary>
        private void OnMinMaxValueChanged(string propertyName)
        {
            InitialiseMinMaxValue();
        }

        /// <summary>
        /// The name argument is unused because the stream was already filtered to the value
        /// property.
        /// </summary>
        private void OnValueChanged(string propertyName)
        {
            SetValueFromViewModel();
        }

        /// <summary>
        /// Reads the value property and caches it; leaves _value untouched when the property info
        /// is null or the property holds null or another type.
        /// </summary>
        private void SetValueFromViewModel()
        {
            if (!(_valuePropertyInfo?.GetValue(_viewModel) is EngineeringNumber receivedValue))
            {
                return;
            }

            // The slider exists only once the popup is built.
            if (_slider != null)
            {
                _slider.FloatValue = receivedValue.Value;
            }

            _value = receivedValue;
        }

        /// <summary>
        /// Caches the range, derives the integer-only and negative flags, then pushes them onto
        /// whichever popup controls already exist; a property holding no range changes nothing.
        /// </summary>
        private void InitialiseMinMaxValue()
        {
            if (!(_minMaxProperty?.GetValue(_viewModel) is Range<EngineeringNumber> r))
            {
                return;
            }

            _limit = r;

            // Example: a smallest step of 1.0 rounds to itself, a gap of 0, so the range is
            // integer-only; 2.5 rounds to 2 under Math.Round's default to-even rule, a gap of 0.5.
            // An unset smallest step never counts as integer-only.
            _isIntegerOnly = r.IsSmallestAbsoluteSet &&
                             Math.Abs(Math.Round((double)r.SmallestAbsolute.Value) - r.SmallestAbsolute.Value) <
                             IntegerTolerance;

            // Example: -10..10 allows negatives; -10..0 does not, since the maximum is not above
            // zero, and neither does 0..5.
            _allowsNegative = _limit.Min.Value < 0 && _limit.Max.Value > 0;

            // Each control is null until the popup is built; the build then sets them from the
            // cached fields itself.
            if (_rangeMax != null)
            {
                // Labels here use the format's current precision, whereas PopulateCalcArea and
                // OnCultureChanged pass a fixed 4.
                _rangeMax.StringValue = _limit.Max.ToString(_numberFormat.PrecisionDefinitionFunc(), true, false);
            }
            if (_rangeMin != null)
            {
                _rangeMin.StringValue = _limit.Min.ToString(_numberFormat.PrecisionDefinitionFunc(), true, false);
            }
            if (_buttonMinus != null)
            {
                _buttonMinus.Hidden = !_allowsNegative;
            }
            if (_buttonSeparator != null)
            {
                _buttonSeparator.Hidden = _isIntegerOnly;
            }

            // Without a slider nothing remains to update.
            if (_slider == null)
            {
                return;
            }

            _slider.MinValue = _limit.Min.Value;
            _slider.MaxValue = _limit.Max.Value;

            // Re-applies the cached value after the bounds change so the thumb sits at it.
            if (_value != null)
            {
                _slider.FloatValue = _value.Value;
            }
        }

        /// <summary>
        /// Creates the reactor and connects its two events to the value row; called once, from
        /// PopulateCalcArea.
        /// </summary>
        private void InitialiseReactor()
        {
            // The precision function is passed as a delegate rather than called here.
            _reactor = new CalculatorInputReactor<T>(
                _viewModel,
                _getPropertyExpression,
                _getLimitPropertyExpression,
                _numberFormat.PrecisionDefinitionFunc);
            // ValueChanged and UnitChanged are plain Action<string> events, bridged to observables
            // so their handlers are removed when the composite is disposed.
            _compositeSubscriptions.Add(Observable
                .FromEvent<Action<string>, string>(handler => _reactor.ValueChanged += handler,
                    handler => _reactor.ValueChanged -= handler)
                .Subscribe(OnReactorValueChanged));
            _compositeSubscriptions.Add(Observable
                .FromEvent<Action<string>, string>(handler => _reactor.UnitChanged += handler,
                    handler => _reactor.UnitChanged -= handler)
                .Subscribe(OnReactorUnitChanged));
            // The reactor is disposed with the view.
            _compositeSubscriptions.Add(_reactor);
            // Error notifications arrive without ObserveOn; SetErrors moves its UI update to the
            // main thread itself.
            _compositeSubscriptions.Add(_viewModel.WhenErrorsChanged.Subscribe(SetErrors));
        }

        /// <summary>
        /// Shows the reactor's current entry text.
        /// </summary>
        private void OnReactorValueChanged(string value)
        {
            _valueText.StringValue = value;
        }

        /// <summary>
        /// Shows the unit and the magnitude buttons that fit the reactor's magnitudes.
        /// </summary>
        private void OnReactorUnitChanged(string value)
        {
            _unitText.StringValue = value;
            // Re-applied on every unit change, so the separator follows the latest range.
            _buttonSeparator.Hidden = _isIntegerOnly;

            // A null reactor or a null list counts as no magnitudes.
            IList<string> magnitudes = _reactor?.Magnitudes ?? new List<string>();

            // Visible buttons by magnitude count: 0 none, 1 Mag1, 2 Mag1 and Mag2, 3 Mag0 to Mag2,
            // 4 or more all four. With one or two magnitudes the middle buttons are used, and
            // OnButtonMag1 and OnButtonMag2 shift their tokens down to match.
            _buttonMag0.Hidden = magnitudes.Count < 3;
            _buttonMag1.Hidden = magnitudes.Count == 0;
            _buttonMag2.Hidden = magnitudes.Count < 2;
            _buttonMag3.Hidden = magnitudes.Count < 4;

            // Zero width removes the column, so the keypad's right edge meets the value row's
            // right edge.
            _magnitudeWidth.Constant = magnitudes.Any() ? ButtonSize + ButtonSpacing : 0;

            // A count above four matches no case, so the titles keep their previous text.
            switch (magnitudes.Count)
            {
                case 4:
                    _buttonMag0.Title = magnitudes[0];
                    _buttonMag1.Title = magnitudes[1];
                    _buttonMag2.Title = magnitudes[2];
                    _buttonMag3.Title = magnitudes[3];
                    break;
                case 3:
                    _buttonMag0.Title = magnitudes[0];
                    _buttonMag1.Title = magnitudes[1];
                    _buttonMag2.Title = magnitudes[2];
                    break;
                case 2:
                    _buttonMag1.Title = magnitudes[0];
                    _buttonMag2.Title = magnitudes[1];
                    break;
                case 1:
                    _buttonMag1.Title = magnitudes[0];
                    break;
            }

            var mags = new[]
            {
                _buttonMag0,
                _buttonMag1,
                _buttonMag2,
                _buttonMag3
            };

            // Highlights the button whose title equals the unit text, e.g. a unit of "mV" lights
            // the button titled "mV"; all others get the plain themes.
            for (var i = 0; i < mags.Length; i++)
            {
                var mag = mags[i];
                bool unitIsSelected = mag.Title == value;
                mag.TextTheme = unitIsSelected ? ThemeArgs.BtnPinkyViolet2Foreground : ThemeArgs.TransparentButtonContentBackground;
                mag.BackgroundTheme = unitIsSelected ? ThemeArgs.BtnPinkyViolet1Foreground : ThemeArgs.Foreground;
            }

            _buttonMinus.Hidden = !_allowsNegative;

            // The range area and the collection table share the same place, so the range area
            // shows only when read-only and no collection is present.
            _rangeArea.Hidden = !_isReadOnly || _collection != null;
        }

        /// <summary>
        /// Writes the slider position to the view model in the cached unit, after resetting the
        /// reactor.
        /// </summary>
        private void OnSliderActivate(object sender, EventArgs e)
        {
            // Reset with false, where opening the popup uses true.
            _reactor?.Reset(false);

            // Asks for the cache to be filled through the main-thread invoke when no value has
            // been read yet, because the unit below is taken from _value.
            if (_value == null)
            {
                _synchronized.InvokeOnMainThread(SetValueFromViewModel);
            }

            _valuePropertyInfo.SetValue(_viewModel, new EngineeringNumber(_slider.FloatValue, _value.Unit));
        }

        /// <summary>
        /// Steps the slider by a fraction of its span on a scroll and writes the result the same
        /// way as a drag.
        /// </summary>
        private void ChangeValue(float boost)
        {
            // boost only picks the divisor: positive uses FineStepDivisor, zero or negative
            // CoarseStepDivisor. The step is the span divided by it, e.g. a slider from -10 to 10
            // has a span of 20, and the step is always added.
            var precision = (float)(_slider.MaxValue - _slider.MinValue) /
                            (boost > 0 ? FineStepDivisor : CoarseStepDivisor);

            _slider.FloatValue += precision;
            // Goes through OnSliderActivate so a scroll reaches the view model the same way as a
            // drag.
            OnSliderActivate(this, new EventArgs());
        }

        /// <summary>
        /// Builds the whole calculator popup area.
        /// </summary>
        private void PopulateCalcArea()
        {
            // Outer themed frame of the popup; it is what the popup manager's function returns.
            _calcArea = new ThemedView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundTheme = ThemeArgs.AdvancedMeasurementElevatedGreySafeBlack1,
                BorderTheme = ThemeArgs.BorderLineXLight3,
                BorderWidth = 1
            };

            _compositeSubscriptions.Add(_calcArea);
            _inputButtons = new NSView();

            _magnitudeButtons = new NSView();
            _rangeArea = new NSView
            {
                WantsLayer = true
            };

            // Range area, keypad and magnitude column are added before PopulateButtons and
            // PopulateListTab add the back button and the table.
            _calcArea.AddSubview(_rangeArea);
            _calcArea.AddSubview(_inputButtons);

            _calcArea.AddSubview(_magnitudeButtons);
            // Rounded row that holds the value and unit fields.
            _calcRow = new ThemedView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundTheme = ThemeArgs.AdvancedMeasurementElevatedGreySafeBlack2,
                BorderTheme = ThemeArgs.BorderLineXXLight2,
                BorderWidth = 1,
                CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge
            };

            _compositeSubscriptions.Add(_calcRow);
            _calcRow.AddSubview(_valueText);

            _calcRow.AddSubview(_unitText);
            // Value field 5 points from the left, unit field 5 points after it and 5 points from
            // the right, both centred vertically.
            _calcRow.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_valueText, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _calcRow, NSLayoutAttribute.Left, 1f, 5),
                NSLayoutConstraint.Create(_valueText, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal,
                    _calcRow, NSLayoutAttribute.CenterY, 1f, 0),
                NSLayoutConstraint.Create(_unitText, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _valueText, NSLayoutAttribute.Right, 1f, 5),
                NSLayoutConstraint.Create(_unitText, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal,
                    _calcRow, NSLayoutAttribute.CenterY, 1f, 0),
                NSLayoutConstraint.Create(_unitText, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _calcRow, NSLayoutAttribute.Right, 1f, -5)
            });

            _calcArea.AddSubview(_calcRow);
            // IsVertical is set to 1, so the slider runs vertically.
            _slider = new ThemedSlider
            {
                SliderType = NSSliderType.Linear,
                IsVertical = 1
            };

            _compositeSubscriptions.Add(_slider);
            // Centred, read-only range labels; their text comes from _limit.
            _rangeMin = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                Font = AppFonts.SystemFontMedium,
                UsesSingleLineMode = true
            };

            _compositeSubscriptions.Add(_rangeMin);
            _rangeMax = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                Font = AppFonts.SystemFontMedium,
                UsesSingleLineMode = true
            };

            _compositeSubscriptions.Add(_rangeMax);
            _rangeArea.AddSubview(_slider);

            _rangeArea.AddSubview(_rangeMin);
            _rangeArea.AddSubview(_rangeMax);

            // Stacks the max label, slider and min label from top to bottom, so the higher value
            // is drawn above the slider; both labels span the area's width.
            _rangeArea.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_rangeMax, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _rangeArea, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(_rangeMax, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _rangeArea, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(_rangeMax, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _rangeArea, NSLayoutAttribute.Right, 1f, 0),
                NSLayoutConstraint.Create(_slider, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _rangeMax, NSLayoutAttribute.Bottom, 1f, 0),
                NSLayoutConstraint.Create(_slider, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal,
                    _rangeArea, NSLayoutAttribute.CenterX, 1f, 0),
                NSLayoutConstraint.Create(_slider, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    _rangeMin, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(_rangeMin, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    _rangeArea, NSLayoutAttribute.Bottom, 1f, 0),
                NSLayoutConstraint.Create(_rangeMin, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _rangeArea, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(_rangeMin, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _rangeArea, NSLayoutAttribute.Right, 1f, 0)
            });

            // Order matters: the reactor has to exist before its state is read below, and
            // PopulateButtons has to run before OnReactorUnitChanged and the constraints that use
            // the buttons.
            InitialiseReactor();

            PopulateButtons();
            // Adds the table only when a collection was given; its constraints need _buttonBack,
            // so it follows PopulateButtons.
            PopulateListTab();

            // Seeds the row and buttons from the reactor's current state instead of waiting for
            // its first events.
            OnReactorValueChanged(_reactor.Value);
            OnReactorUnitChanged(_reactor.Unit);

            // Range labels use a fixed precision of 4 here; a null range leaves the slider at its
            // default bounds.
            if (_limit != null)
            {
                _rangeMin.StringValue = _limit.Min.ToString(4, true, false);
                _rangeMax.StringValue = _limit.Max.ToString(4, true, false);
                _slider.MinValue = _limit.Min.Value;
                _slider.MaxValue = _limit.Max.Value;
            }

            // Places the thumb at the cached value.
            if (_value != null)
            {
                _slider.FloatValue = _value.Value;
            }

            // Handlers are attached only after the bounds and position are set; Dispose detaches
            // them.
            _slider.Activated += OnSliderActivate;
            _slider.ScrollDelta += ChangeValue;

            // Covers the four containers and their children, including the back, magnitude and
            // digit buttons, the slider, the labels and any table, so every part follows only the
            // explicit constraints.
            var subViewsToAutoresize = _calcArea.Subviews
                .Concat(_inputButtons.Subviews)
                .Concat(_magnitudeButtons.Subviews)
                .Concat(_rangeArea.Subviews);

            foreach (var subViewsToHandle in subViewsToAutoresize)
            {
                subViewsToHandle.TranslatesAutoresizingMaskIntoConstraints = false;
            }

            // The value row sits top-left with a 7-point inset and ends at the back button's
            // bottom, so its height follows BackButtonHeight, with the back button to its right.
            // Keypad and magnitude column lie under the row, and the range area lies under the
            // back button down to the bottom inset.
            _calcArea.AddConstraints(new[]
            {
                //Value row
                NSLayoutConstraint.Create(_calcRow, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _calcArea, NSLayoutAttribute.Top, 1f, 7),
                NSLayoutConstraint.Create(_calcRow, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _calcArea, NSLayoutAttribute.Left, 1f, 7),
                NSLayoutConstraint.Create(_calcRow, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    _buttonBack, NSLayoutAttribute.Bottom, 1f, 0),

                //Back button
                NSLayoutConstraint.Create(_buttonBack, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _calcArea, NSLayoutAttribute.Top, 1f, 7),
                NSLayoutConstraint.Create(_buttonBack, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _calcRow, NSLayoutAttribute.Right, 1f, ButtonSpacing),
                NSLayoutConstraint.Create(_buttonBack, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _calcArea, NSLayoutAttribute.Right, 1f, -7),

                //Input buttons
                NSLayoutConstraint.Create(_inputButtons, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _calcRow, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_inputButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _calcRow, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(_inputButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    _calcArea, NSLayoutAttribute.Bottom, 1f, -7),

                //Magnitude buttons
                NSLayoutConstraint.Create(_magnitudeButtons, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _calcRow, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_magnitudeButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Right, 1f, 0),
                NSLayoutConstraint.Create(_magnitudeButtons, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _calcRow, NSLayoutAttribute.Right, 1f, 0),
                NSLayoutConstraint.Create(_magnitudeButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Bottom, 1f, 0),

                //Range area
                NSLayoutConstraint.Create(_rangeArea, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _buttonBack, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_rangeArea, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _buttonBack, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(_rangeArea, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _calcArea, NSLayoutAttribute.Right, 1f, -7),
                NSLayoutConstraint.Create(_rangeArea, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    _calcArea, NSLayoutAttribute.Bottom, 1f, -7)
            });

            // The area is placed inside _calcComponents; the popup manager reaches it through the
            // function given in the constructor.
            _calcComponents.AddSubview(_calcArea);

            // Same visibility rule as in OnReactorUnitChanged.
            _rangeArea.Hidden = !_isReadOnly || _collection != null;
        }

        /// <summary>
        /// Creates the keypad, back and magnitude buttons.
        /// </summary>
        private void PopulateButtons()
        {
            // Back button: icon only, at least ButtonSize wide and exactly BackButtonHeight tall.
            _buttonBack = new ThemedButton3
            {
                BorderWidth = 0,
                BackgroundTheme = ThemeArgs.Foreground
            };
            _buttonBack.Title = string.Empty;
            _buttonBack.ImageSize = new CGSize(BackIconWidth, BackIconHeight);
            _buttonBack.ImagePosition = NSCellImagePosition.ImageOnly;

            _buttonBack.IconName = "IconsImages.Backspace_alpha_144x104";
            _compositeSubscriptions.Add(_buttonBack);
            _buttonBack.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_buttonBack, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual,
                    1f, ButtonSize),
                NSLayoutConstraint.Create(_buttonBack, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
                    1f, BackButtonHeight)
            });

            _calcArea.AddSubview(_buttonBack);
            // Magnitude buttons start untitled; OnReactorUnitChanged fills in and shows them.
            _buttonMag0 = AddMagnitudeButtonToCalculator(string.Empty, AppFonts.CalculatorFont);
            _buttonMag1 = AddMagnitudeButtonToCalculator(string.Empty, AppFonts.CalculatorFont);

            _buttonMag2 = AddMagnitudeButtonToCalculator(string.Empty, AppFonts.CalculatorFont);
            _buttonMag3 = AddMagnitudeButtonToCalculator(string.Empty, AppFonts.CalculatorFont);
            // Each button is disposed with the view.
            _compositeSubscriptions.Add(_buttonMag0);

            _compositeSubscriptions.Add(_buttonMag1);
            _compositeSubscriptions.Add(_buttonMag2);
            _compositeSubscriptions.Add(_buttonMag3);

            _magnitudeButtons.AddSubview(_buttonMag0);
            _magnitudeButtons.AddSubview(_buttonMag1);
            _magnitudeButtons.AddSubview(_buttonMag2);

            _magnitudeButtons.AddSubview(_buttonMag3);
            _button0 = AddInputButtonToCalculator("0", AppFonts.CalculatorFont);
            _button1 = AddInputButtonToCalculator("1", AppFonts.CalculatorFont);

            _button2 = AddInputButtonToCalculator("2", AppFonts.CalculatorFont);
            _button3 = AddInputButtonToCalculator("3", AppFonts.CalculatorFont);
            _button4 = AddInputButtonToCalculator("4", AppFonts.CalculatorFont);

            _button5 = AddInputButtonToCalculator("5", AppFonts.CalculatorFont);
            _button6 = AddInputButtonToCalculator("6", AppFonts.CalculatorFont);
            _button7 = AddInputButtonToCalculator("7", AppFonts.CalculatorFont);

            _button8 = AddInputButtonToCalculator("8", AppFonts.CalculatorFont);
            _button9 = AddInputButtonToCalculator("9", AppFonts.CalculatorFont);
            // Labelled ± but its click sends the "-" token.
            _buttonMinus = AddInputButtonToCalculator("±", AppFonts.CalculatorFont);

            // Initial visibility uses the flag read at construction; InitialiseMinMaxValue and
            // OnReactorUnitChanged update it later.
            _buttonMinus.Hidden = !_allowsNegative;
            // The label takes the culture's separator at build time, while OnButtonDecimal reads
            // it again on each click.
            _buttonSeparator = AddInputButtonToCalculator(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator,
                AppFonts.CalculatorFont);
            _compositeSubscriptions.Add(_button0);

            _compositeSubscriptions.Add(_button1);
            _compositeSubscriptions.Add(_button2);
            _compositeSubscriptions.Add(_button3);

            _compositeSubscriptions.Add(_button4);
            _compositeSubscriptions.Add(_button5);
            _compositeSubscriptions.Add(_button6);

            _compositeSubscriptions.Add(_button7);
            _compositeSubscriptions.Add(_button8);
            _compositeSubscriptions.Add(_button9);

            _compositeSubscriptions.Add(_buttonMinus);
            _compositeSubscriptions.Add(_buttonSeparator);
            _inputButtons.AddSubview(_button0);

            _inputButtons.AddSubview(_button1);
            _inputButtons.AddSubview(_button2);
            _inputButtons.AddSubview(_button3);

            _inputButtons.AddSubview(_button4);
            _inputButtons.AddSubview(_button5);
            _inputButtons.AddSubview(_button6);

            _inputButtons.AddSubview(_button7);
            _inputButtons.AddSubview(_button8);
            _inputButtons.AddSubview(_button9);

            _inputButtons.AddSubview(_buttonMinus);
            _inputButtons.AddSubview(_buttonSeparator);

            // Keypad grid with 5-point gaps: 7 8 9, 4 5 6, 1 2 3, then ±, 0 and the separator;
            // each row's last button is pinned to the container's right, so the keypad is three
            // buttons plus 10 points wide.
            _inputButtons.AddConstraints(new[]
            {
                //First row
                NSLayoutConstraint.Create(_button7, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(_button7, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(_button8, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(_button8, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _button7, NSLayoutAttribute.Right, 1f, 5),
                NSLayoutConstraint.Create(_button9, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(_button9, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _button8, NSLayoutAttribute.Right, 1f, 5),
                NSLayoutConstraint.Create(_button9, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Right, 1f, 0),

                //Second row
                NSLayoutConstraint.Create(_button4, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _button7, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_button4, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(_button5, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _button7, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_button5, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _button4, NSLayoutAttribute.Right, 1f, 5),
                NSLayoutConstraint.Create(_button6, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _button7, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_button6, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _button5, NSLayoutAttribute.Right, 1f, 5),
                NSLayoutConstraint.Create(_button6, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Right, 1f, 0),

                //Third row
                NSLayoutConstraint.Create(_button1, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _button4, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_button1, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(_button2, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _button4, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_button2, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _button1, NSLayoutAttribute.Right, 1f, 5),
                NSLayoutConstraint.Create(_button3, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _button4, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_button3, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _button2, NSLayoutAttribute.Right, 1f, 5),
                NSLayoutConstraint.Create(_button3, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Right, 1f, 0),

                //Fourth row
                NSLayoutConstraint.Create(_buttonMinus, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _button1, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_buttonMinus, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(_button0, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _button1, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_button0, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _buttonMinus, NSLayoutAttribute.Right, 1f, 5),
                NSLayoutConstraint.Create(_buttonSeparator, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _button1, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_buttonSeparator, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _button0, NSLayoutAttribute.Right, 1f, 5),
                NSLayoutConstraint.Create(_buttonSeparator, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _inputButtons, NSLayoutAttribute.Right, 1f, 0)
            });

            // Starts at one button plus ButtonSpacing, matching each magnitude button's left
            // inset; OnReactorUnitChanged may set it to 0.
            _magnitudeWidth = NSLayoutConstraint.Create(_magnitudeButtons, NSLayoutAttribute.Width,
                NSLayoutRelation.Equal, 1f, ButtonSize + ButtonSpacing);

            // Mag0 to Mag3 stack downwards with 5-point gaps and fill the column top to bottom, so
            // the column is four buttons plus 15 points tall, the same as the four keypad rows.
            _magnitudeButtons.AddConstraints(new[]
            {
                _magnitudeWidth,
                NSLayoutConstraint.Create(_buttonMag0, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _magnitudeButtons, NSLayoutAttribute.Left, 1f, ButtonSpacing),
                NSLayoutConstraint.Create(_buttonMag1, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _magnitudeButtons, NSLayoutAttribute.Left, 1f, ButtonSpacing),
                NSLayoutConstraint.Create(_buttonMag2, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _magnitudeButtons, NSLayoutAttribute.Left, 1f, ButtonSpacing),
                NSLayoutConstraint.Create(_buttonMag3, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _magnitudeButtons, NSLayoutAttribute.Left, 1f, ButtonSpacing),
                NSLayoutConstraint.Create(_buttonMag0, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _magnitudeButtons, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(_buttonMag1, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _buttonMag0, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_buttonMag2, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _buttonMag1, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_buttonMag3, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _buttonMag2, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_buttonMag3, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    _magnitudeButtons, NSLayoutAttribute.Bottom, 1f, 0)
            });

            // Click subscriptions need every button created first.
            SubscribeButtonActions();
        }

        /// <summary>
        /// Adds a table of the collection's items under the back button, in the same place as the
        /// range area.
        /// </summary>
        private void PopulateListTab()
        {
            if (_collection == null)
            {
                return;
            }

            _sourceTable = new DataTableView<ViewModelBase>(_collection, (Func<ViewModelBase, NSView>)null, false)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                RowHeight = 20,
                ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None
            };

            // Sets the column count and width before the table is laid out.
            UpdateSourceTableLayout();

            _calcArea.AddSubview(_sourceTable);

            var count = _collection.Count();
            // Rows round up: 10 items give 1 + 1 = 2 rows, 16 give 2 and 0 give 0, so an empty
            // collection gets zero height.
            var rows = count / 8 + (count % 8 > 0 ? 1 : 0);

            // The height is fixed from the count at build time; later collection changes only
            // reach UpdateSourceTableLayout, which adjusts the columns.
            _calcArea.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_sourceTable, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _buttonBack, NSLayoutAttribute.Bottom, 1f, 5),
                NSLayoutConstraint.Create(_sourceTable, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    _buttonBack, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(_sourceTable, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _calcArea, NSLayoutAttribute.Right, 1f, -7),
                NSLayoutConstraint.Create(_sourceTable, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    _calcArea, NSLayoutAttribute.Bottom, 1f, -7),
                NSLayoutConstraint.Create(_sourceTable, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
                    1f, TableCellSize * rows)
            });

            ((INotifyCollectionChanged)_collection).CollectionChanged += OnCollectionChanged;

            // The collection has to implement INotifyCollectionChanged for the cast above; this
            // disposable detaches the handler when the view is disposed.
            _compositeSubscriptions.Add(Disposable.Create(() =>
                ((INotifyCollectionChanged)_collection).CollectionChanged -= OnCollectionChanged));
        }

        /// <summary>
        /// Recomputes the columns whenever items are added, removed or reset.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateSourceTableLayout();
        }

        private void UpdateSourceTableLayout()
        {
            // Counted afresh each time, e.g. 3 items give 3 columns and 20 items give 8.
            var count = _collection.Count();
            var rows = count / 8 + (count % 8 > 0 ? 1 : 0);

            nfloat columnWidth = TableCellSize - _sourceTable.IntercellSpacing.Width;
            // Up to eight items are placed per row as columns, and each column is
            // narrowed by the intercell spacing so the cells stay at TableCellSize including the
            // gap.
            _sourceTable.TargetColumnCount = Math.Min(count, 8);
            _sourceTable.ColumnWidth = columnWidth;
        }

        /// <summary>
        /// Gives the value row's border the error theme while the value property has any error, and
        /// restores the normal border otherwise.
        /// </summary>
        private void SetErrors(string propertyName)
        {
            // Notifications for other properties are ignored.
            if (!_propertyName.Equals(propertyName))
            {
                return;
            }

            var errors = _viewModel.GetErrors(_propertyName);
            // A null error list leaves the border as it is.
            if (errors == null)
            {
                return;
            }

            // Entries are cast to strings; any entry counts as an error.
            var hasErrors = errors.Cast<string>().Any();

            // Marshalled because the error stream has no ObserveOn; the subscription is made
            // during the popup build, so _calcRow already exists.
            _synchronized.InvokeOnMainThread(() =>
            {
                _calcRow.BorderTheme =
                    hasErrors ? ThemeArgs.TextBoxErrorForeground : ThemeArgs.BorderLineXXLight2;
            });
        }

        /// <summary>
        /// Resets the reactor and redraws the range labels in the new culture.
        /// </summary>
        private void OnCultureChanged(CultureInfo culture)
        {
            // ?. skips the reset before the reactor exists.
            _reactor?.Reset(false);

            // Nothing to redraw before the popup is built or a range is known.
            if (_rangeMax == null || _rangeMin == null || _limit == null)
            {
                return;
            }

            _rangeMax.StringValue = _limit.Max.ToString(4, true, false);
            _rangeMin.StringValue = _limit.Min.ToString(4, true, false);
        }

        /// <summary>
        /// Creates a square ButtonSize keypad button with pressed-state themes; the caller adds it
        /// to a container and to the composite.
        /// </summary>
        private ThemedButton3 AddInputButtonToCalculator(string value, NSFont baseFont = null)
        {
            var button = new ThemedButton3
            {
                Title = value,
                TextTheme = ThemeArgs.TransparentButtonContentBackground,
                HighlightedTextTheme = ThemeArgs.BtnPinkyViolet2Foreground,
                BorderWidth = 0,
                BackgroundTheme = ThemeArgs.Foreground,
                HighlightedBackgroundTheme = ThemeArgs.BtnPinkyViolet1Foreground
            };

            button.Font = baseFont;

            button.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(button, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ButtonSize),
                NSLayoutConstraint.Create(button, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ButtonSize)
            });

            return button;
        }

        /// <summary>
        /// Same as the keypad button, but compact and with MagnitudeTextPadding.
        /// </summary>
        private ThemedButton3 AddMagnitudeButtonToCalculator(string value, NSFont baseFont = null)
        {
            var button = new ThemedButton3
            {
                Title = value,
                TextTheme = ThemeArgs.TransparentButtonContentBackground,
                HighlightedTextTheme = ThemeArgs.BtnPinkyViolet2Foreground,
                BorderWidth = 0,
                BackgroundTheme = ThemeArgs.Foreground,
                HighlightedBackgroundTheme = ThemeArgs.BtnPinkyViolet1Foreground,
                IsCompact = true,
                TextPadding = MagnitudeTextPadding
            };

            button.Font = baseFont;

            button.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(button, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ButtonSize),
                NSLayoutConstraint.Create(button, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ButtonSize)
            });

            return button;
        }

        #region On handle event methods

        /// <summary>
        /// Mirrors a key press onto the matching keypad button by passing the event to that
        /// button's MouseDown.
        /// </summary>
        private void OnButtonMouseDown(NSEvent theEvent)
        {
            // Key presses with any masked modifier are left alone.
            if (((long)theEvent.ModifierFlags & ModifierMask) != 0)
                return;

            switch ((NSKey)theEvent.KeyCode)
            {
                case NSKey.D0:
                case NSKey.Keypad0:
                    _button0.MouseDown(theEvent);
                    break;
                case NSKey.D1:
                case NSKey.Keypad1:
                    _button1.MouseDown(theEvent);
                    break;
                case NSKey.D2:
                case NSKey.Keypad2:
                    _button2.MouseDown(theEvent);
                    break;
                case NSKey.D3:
                case NSKey.Keypad3:
                    _button3.MouseDown(theEvent);
                    break;
                case NSKey.D4:
                case NSKey.Keypad4:
                    _button4.MouseDown(theEvent);
                    break;
                case NSKey.D5:
                case NSKey.Keypad5:
                    _button5.MouseDown(theEvent);
                    break;
                case NSKey.D6:
                case NSKey.Keypad6:
                    _button6.MouseDown(theEvent);
                    break;
                case NSKey.D7:
                case NSKey.Keypad7:
                    _button7.MouseDown(theEvent);
                    break;
                case NSKey.D8:
                case NSKey.Keypad8:
                    _button8.MouseDown(theEvent);
                    break;
                case NSKey.D9:
                case NSKey.Keypad9:
                    _button9.MouseDown(theEvent);
                    break;
                // Minus, keypad plus and keypad minus all press the ± button.
                case NSKey.Minus:
                case NSKey.KeypadPlus:
                case NSKey.KeypadMinus:
                    _buttonMinus.MouseDown(theEvent);
                    break;
                case NSKey.Comma:
                case NSKey.Period:
                case NSKey.KeypadDecimal:
                    // The separator key is dropped while the separator is hidden for integer-only
                    // ranges.
                    if (!_buttonSeparator.Hidden)
                    {
                        _buttonSeparator.MouseDown(theEvent);
                    }
                    break;
                // Delete and forward delete press the back button.
                case NSKey.Delete:
                case NSKey.ForwardDelete:
                    _buttonBack.MouseDown(theEvent);
                    break;
            }
        }

        /// <summary>
        /// Releases the button pressed by the matching key; it also handles the dismiss keys and
        /// forwards any other key's characters to the reactor.
        /// </summary>
        private void OnButtonMouseUp(NSEvent theEvent)
        {
            if (((long)theEvent.ModifierFlags & ModifierMask) != 0)
                return;

            switch ((NSKey)theEvent.KeyCode)
            {
                case NSKey.D0:
                case NSKey.Keypad0:
                    _button0.MouseUp(theEvent);
                    break;
                case NSKey.D1:
                case NSKey.Keypad1:
                    _button1.MouseUp(theEvent);
                    break;
                case NSKey.D2:
                case NSKey.Keypad2:
                    _button2.MouseUp(theEvent);
                    break;
                case NSKey.D3:
                case NSKey.Keypad3:
                    _button3.MouseUp(theEvent);
                    break;
                case NSKey.D4:
                case NSKey.Keypad4:
                    _button4.MouseUp(theEvent);
                    break;
                case NSKey.D5:
                case NSKey.Keypad5:
                    _button5.MouseUp(theEvent);
                    break;
                case NSKey.D6:
                case NSKey.Keypad6:
                    _button6.MouseUp(theEvent);
                    break;
                case NSKey.D7:
                case NSKey.Keypad7:
                    _button7.MouseUp(theEvent);
                    break;
                case NSKey.D8:
                case NSKey.Keypad8:
                    _button8.MouseUp(theEvent);
                    break;
                case NSKey.D9:
                case NSKey.Keypad9:
                    _button9.MouseUp(theEvent);
                    break;
                // Keypad plus has no case here, so its release falls to the default branch.
                case NSKey.Minus:
                case NSKey.KeypadMinus:
                    _buttonMinus.MouseUp(theEvent);
                    break;
                case NSKey.Comma:
                case NSKey.Period:
                case NSKey.KeypadDecimal:
                    if (!_buttonSeparator.Hidden)
                    {
                        _buttonSeparator.MouseUp(theEvent);
                    }
                    break;
                case NSKey.Delete:
                case NSKey.ForwardDelete:
                    _buttonBack.MouseUp(theEvent);
                    break;
                // Return, Escape and keypad Enter ask the popup manager to dismiss the popup.
                case NSKey.Return:
                case NSKey.Escape:
                case NSKey.KeypadEnter:
                    _bandPopup.OnDismissClick();
                    break;
                // Unlisted keys send their characters raw as the reactor's input.
                default:
                    OnButtonNumber(theEvent.Characters);
                    break;
            }
        }

        /// <summary>
        /// Wraps a button's Clicked event; disposing the result removes the handler.
        /// </summary>
        private IDisposable SubscribeClick(ThemedButton3 button, Action action)
        {
            return Observable
                .FromEventPattern<EventHandler, object, EventArgs>(handler => button.Clicked += handler,
                    handler => button.Clicked -= handler)
                .Subscribe(_ => action());
        }

        /// <summary>
        /// Maps each button to the token the reactor receives; digits send their own character.
        /// </summary>
        private void SubscribeButtonActions()
        {
            _compositeSubscriptions.Add(SubscribeClick(_button0, () => OnButtonNumber("0")));
            _compositeSubscriptions.Add(SubscribeClick(_button1, () => OnButtonNumber("1")));
            _compositeSubscriptions.Add(SubscribeClick(_button2, () => OnButtonNumber("2")));
            _compositeSubscriptions.Add(SubscribeClick(_button3, () => OnButtonNumber("3")));
            _compositeSubscriptions.Add(SubscribeClick(_button4, () => OnButtonNumber("4")));
            _compositeSubscriptions.Add(SubscribeClick(_button5, () => OnButtonNumber("5")));
            _compositeSubscriptions.Add(SubscribeClick(_button6, () => OnButtonNumber("6")));
            _compositeSubscriptions.Add(SubscribeClick(_button7, () => OnButtonNumber("7")));
            _compositeSubscriptions.Add(SubscribeClick(_button8, () => OnButtonNumber("8")));
            _compositeSubscriptions.Add(SubscribeClick(_button9, () => OnButtonNumber("9")));
            _compositeSubscriptions.Add(SubscribeClick(_buttonMinus, OnButtonNegative));
            _compositeSubscriptions.Add(SubscribeClick(_buttonSeparator, OnButtonDecimal));
            _compositeSubscriptions.Add(SubscribeClick(_buttonBack, OnButtonBack));
            _compositeSubscriptions.Add(SubscribeClick(_buttonMag0, OnButtonMag0));
            _compositeSubscriptions.Add(SubscribeClick(_buttonMag1, OnButtonMag1));
            _compositeSubscriptions.Add(SubscribeClick(_buttonMag2, OnButtonMag2));
            _compositeSubscriptions.Add(SubscribeClick(_buttonMag3, OnButtonMag3));
        }

        /// <summary>
        /// Backspace is sent as the token "Bak".
        /// </summary>
        private void OnButtonBack()
        {
            OnButtonNumber("Bak");
        }

        private void OnButtonNegative()
        {
            OnButtonNumber("-");
        }

        /// <summary>
        /// Reads the separator of the current culture on each click.
        /// </summary>
        private void OnButtonDecimal()
        {
            OnButtonNumber(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
        }

        /// <summary>
        /// Mag0 and Mag3 are visible only with three or more and four or more magnitudes, so their
        /// tokens need no shift.
        /// </summary>
        private void OnButtonMag0()
        {
            OnButtonNumber("Mag0");
        }

        /// <summary>
        /// Tokens index the reactor's magnitude list. With fewer than three magnitudes the titles
        /// sit on Mag1 and Mag2, so Mag1 sends Mag0 and Mag2 sends Mag1; e.g. with two magnitudes
        /// the button showing the first sends Mag0.
        /// </summary>
        private void OnButtonMag1()
        {
            OnButtonNumber(_reactor.Magnitudes.Count < 3 ? "Mag0" : "Mag1");
        }

        private void OnButtonMag2()
        {
            OnButtonNumber(_reactor.Magnitudes.Count < 3 ? "Mag1" : "Mag2");
        }

        private void OnButtonMag3()
        {
            OnButtonNumber("Mag3");
        }

        /// <summary>
        /// Passes the input from the UI component on to the calculator reactor.
        /// </summary>
        /// <param name="input"></param>
        private void OnButtonNumber(string input)
        {
            // Dropped when the reactor has not been created yet.
            _reactor?.Input.OnNext(input);
        }

        #endregion On handle event methods

        #region IDisposable Support

        /// <summary>
        /// Detaches the plain event handlers, then disposes the composite.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // These handlers are not tracked by the composite.
                _mainButton.Activated -= OnMainButtonActivate;
                // The slider exists only if the popup was built.
                if (_slider != null)
                {
                    _slider.Activated -= OnSliderActivate;
                    _slider.ScrollDelta -= ChangeValue;
                }
                // Releases the subscriptions, popup manager, reactor and themed controls.
                _compositeSubscriptions?.Dispose();
            }

            // The base NSView dispose runs last, after the managed parts.
            base.Dispose(disposing);
        }

        #endregion IDisposable Support
    }
}
