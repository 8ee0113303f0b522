/*
 * Shows a button filled with a colour read from a view model property and, when clicked, opens a
 * popup for picking a new value. The constructor finds the property named by a lambda expression,
 * then reads and writes it through reflection. Each property-change notice for that name refreshes
 * the button on the main scheduler. The popup content is built on the first click and holds a grid
 * of standard colours, a grid of channel colours and a "Custom" button that opens the system
 * colour panel. Event handlers and child views go into one CompositeDisposable, which detaches and
 * releases them when the view is disposed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Helpers;
using Velbebex.Services.PopupService;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    public partial class ColorPickerView<T> : NSView where T : ViewModelBase
    {
        readonly ThemedButton3 _mainButton;
        ThemedView _separatorsBox;
        DataTableView<Color> _standardColours;
        ThemedTextField2 _channelColoursLabel;
        DataTableView<Color> _customColours;
        ThemedButton3 _popUpButton;
        NSColorWell _customColorWell;
        readonly MacPopupWindowManager _menu;
        readonly MacPopupSettings _menuSettings;
        readonly ISynchronizer _sync;

        T _viewModel;
        Expression<Func<T, Color>> _colorExpression;
        string _colorPropertyName;
        /// <summary>
        /// Last value read from the view model; ShowMenu copies it into _selectedColor as the
        /// colour to restore.
        /// </summary>
        Color _currentColor;
        /// <summary>
        /// Resolved once from the expression's property name; used for both reading and writing the
        /// bound colour.
        /// </summary>
        PropertyInfo _colorProperty;
        Color _selectedColor;
        readonly CompositeDisposable _disposables;
        readonly ObservableCollection<Color> _enabledSensors;
        readonly ObservableCollection<Color> _enabledChannels;
        /// <summary>
        /// True when the current colour is in neither palette, so the custom button is bordered and
        /// tinted with it.
        /// </summary>
        bool _channelEnabledColorCustom;

        /// <summary>
        /// Standard palette shown in the 10-column grid; UpdateView also checks membership here.
        /// </summary>
        public ObservableCollection<Color> Colors => _enabledSensors;
        public ObservableCollection<Color> ChannelColors => _enabledChannels;

        public ColorPickerView(T viewModel, Expression<Func<T, Color>> colorExpression,
            System.Collections.Generic.IList<IPopupPosition>  popups = null)
        {
            _enabledSensors = new ObservableCollection<Color>(ColorsHelper.CreateColorButtons());
            _enabledChannels = new ObservableCollection<Color>(ColorsHelper.CreateChannelColorButtons());
            _disposables = new CompositeDisposable();
            _sync = VelbebexIoC.Default.Resolve<ISynchronizer>();
            _viewModel = viewModel;
            _colorExpression = colorExpression;
            // Accepts a plain member access such as vm => vm.Color, or one wrapped in a conversion
            // (a UnaryExpression), and keeps only the name when the member is a property.
            if ((colorExpression.Body is MemberExpression ||
                 (colorExpression.Body as UnaryExpression)?.Operand is MemberExpression) 
                && 
                (colorExpression.Body as MemberExpression ??
                 ((UnaryExpression) colorExpression.Body).Operand as MemberExpression)?.Member is PropertyInfo prop)
            {
                _colorPropertyName = prop.Name;
            }

            _colorProperty = _viewModel.GetType().GetProperty(_colorPropertyName);

            _mainButton = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                Bordered = false,
                BezelStyle = NSBezelStyle.Rounded
            };
            AddSubview(_mainButton);
            // Only notices for the bound property's name pass the filter, and the refresh is moved
            // to the main scheduler because UpdateView touches AppKit views.
            _disposables.Add(_viewModel.WhenPropertyChanged.Where(propName => propName.Equals(_colorProperty.Name)).ObserveOn(_sync.MainScheduler).Subscribe(_ => UpdateView()));
            // Paints the starting colour at once instead of waiting for the first change notice.
            UpdateView();

            // Pins the button to all four edges, so the whole view is the clickable swatch.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_mainButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal,this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_mainButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal,this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_mainButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal,this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_mainButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,this, NSLayoutAttribute.Bottom, 1, 0)
            });
            var anchor = new PopupParentAnchor(this);
            _menuSettings = new MacPopupSettings
            {
                Positions = popups ?? new System.Collections.Generic.List<IPopupPosition>
                {
                    new PopupPosition(anchor, PopupAttachment.Left)
                    {
                        ParentRelation = PopupRelation.CenterY,
                        ChildRelation = PopupRelation.Right
                    }
                },
                ClosePopsDown = true,
                HasTitleBar = false,
                CanPopOut = false,
                CanLock = false
            };
            // The content factory is read lazily; ShowMenu builds _separatorsBox before asking the
            // manager to open, so the lambda sees the real box.
            _menu = new MacPopupWindowManager(_menuSettings, () => _separatorsBox);
            _disposables.Add(_menu);
            _mainButton.Clicked += ShowMenu;
            // Handler removal is registered as a disposable, so disposing _disposables also
            // unhooks the click and close events.
            _disposables.Add(Disposable.Create(OnMainDisposal));
            _menu.ClosedOrDismissed += MenuClosedWithoutSelection;
            _disposables.Add(Disposable.Create(OnMenuDisposal));
        }

        Func<Color, NSView> ItemForColor() => CreateNSView;

        void OnMainDisposal()
        {
            _mainButton.Clicked -= ShowMenu;
        }

        void OnMenuDisposal()
        {
            _menu.ClosedOrDismissed -= MenuClosedWithoutSelection;
        }

        void MenuClosedWithoutSelection()
        {
            Cleanup();
        }

        /// <summary>
        /// Writes back the colour saved when the menu opened, then closes the colour panel and the
        /// popup.
        /// </summary>
        void ColorPopoverClosedWithoutSelection(object sender, EventArgs e)
        {
            SetColor(_selectedColor);
            Cleanup();
            _menu.OnDismissClick();
        }

        void ContentForMenu()
        {
            _separatorsBox = new ThemedView {TranslatesAutoresizingMaskIntoConstraints = false, BackgroundTheme = ThemeArgs.PopupBackground, BorderTheme = ThemeArgs.PopupBorder, BorderWidth = 1, CornerRadius = (nfloat) IndicatorStyle.CornerRadiusLarge};
            _disposables.Add(_separatorsBox);
            // Each cell is 22 wide with 2 of spacing, so 10 columns need 10*22 + 9*2 = 238, the
            // width fixed in LayoutColoursCollections.
            _standardColours = new DataTableView<Color>(Colors, ItemForColor(), false)
            {
                ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None,
                RowHeight = 22,
                ColumnWidth = 22,
                TranslatesAutoresizingMaskIntoConstraints = false,
                TargetColumnCount = 10,
                IntercellSpacing = new CGSize(2, 2)
            };
            _disposables.Add(_standardColours);
            _separatorsBox.AddSubview(_standardColours);
            _channelColoursLabel = ControlFactory.MakeLabel(_disposables, _separatorsBox, false);
            // Eight columns give 8*22 + 7*2 = 190, the width given to this grid in the layout.
            _customColours = new DataTableView<Color>(ChannelColors, ItemForColor(), false)
            {
                ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None,
                RowHeight = 22,
                ColumnWidth = 22,
                TranslatesAutoresizingMaskIntoConstraints = false,
                TargetColumnCount = 8,
                IntercellSpacing = new CGSize(2, 2)
            };
            _disposables.Add(_customColours);
            _separatorsBox.AddSubview(_customColours);

            _popUpButton = ControlFactory.MakeButton(_disposables, _separatorsBox, 20, false);
            _popUpButton.Spacing = 3;
            // Both helpers need _popUpButton and _channelColoursLabel, so they must run after
            // those controls are created.
            SetUpCustomButton();
            LayoutColoursCollections();
        }

        void SetUpCustomButton()
        {
            ControlFactory.LocalizeButton(_popUpButton, "CommonTerms.Custom", _disposables);
            ControlFactory.LocalizeTextField(_channelColoursLabel, "CommonTerms.ChannelColors", _disposables);
            _popUpButton.Clicked += ShowWindowsColorsPopover;
            _disposables.Add(Disposable.Create(OnPopUpButtonDisposal));
        }

        void OnPopUpButtonDisposal()
        {
            _popUpButton.Clicked -= ShowWindowsColorsPopover;
        }

        void ShowWindowsColorsPopover(object sender, EventArgs e)
        {
            // The well is created once and reused on later clicks.
            if (_customColorWell == null)
            {
                _customColorWell = new NSColorWell();
            }
            // Removing the handler before adding it keeps repeated clicks from stacking duplicate
            // subscriptions.
            _customColorWell.Activated -= CustomColorWell_OnActivated;
            _customColorWell.Activated += CustomColorWell_OnActivated;
            // Activating the well exclusively opens the shared colour panel; choosing a colour
            // there raises Activated.
            _customColorWell.Activate(true);
        }

        void CustomColorWell_OnActivated(object sender, EventArgs e)
        {
            SetColorChosen(true);
            var wellColor = _customColorWell.Color;
            // Converts the panel's NSColor to the model colour type and pushes it into the view
            // model.
            SetColor(ThemeColorExtensions.ToVelbebexColor(wellColor));
            _popUpButton.FocusColor = ThemeColorExtensions.ToCGColorFromNSColor(wellColor);
            _menu.OnDismissClick();
        }

        void OnColorClicked(object sender, EventArgs e, Color color)
        {
            SetColorChosen(true);
            // Only a ThemedButton3 sender gets a border and has its colour applied; any other
            // sender changes nothing here.
            if (sender is ThemedButton3 button)
            {
                button.Bordered = true;
                SetColor(color);
                _menu.OnDismissClick();
            }
        }

        /// <summary>
        /// Cleanup runs before the disposables so the colour panel closes while the well and its
        /// handler still exist.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Cleanup();
                _disposables?.Dispose();
            }

            base.Dispose(disposing);
        }

        void UpdateView()
        {
            // A null property or null value leaves the view untouched.
            var value = _colorProperty?.GetValue(_viewModel);
            if (value == null)
            {
                return;
            }

            _currentColor = (Color?) value ?? Color.Empty;
            _mainButton.FocusColor = ThemeColorExtensions.ToCGColorFromColor(_currentColor);
            // A colour found in either palette counts as built in. Any other value is treated as
            // custom and shown on the "Custom" button.
            var purposeBuilt = Colors.Any(color => color.Equals(_currentColor)) ||
                               ChannelColors.Any(color => color.Equals(_currentColor));
            _channelEnabledColorCustom = !purposeBuilt;
            // Before the first menu opens the custom button does not exist yet, so only the main
            // button is repainted.
            if (_popUpButton != null)
            {
                _popUpButton.Bordered = _channelEnabledColorCustom;
                CheckChangeableColorCollectionItemSelection(_channelEnabledColorCustom, _currentColor);
            }
        }

        void CheckChangeableColorCollectionItemSelection(bool show, Color color)
        {
            _popUpButton.Bordered = show;
            // Fill and overlay colours are set through the synchronizer's main-thread call; for a
            // built-in colour the button returns to theme background and foreground.
            _sync.InvokeOnMainThread(() =>
            {
                _popUpButton.FocusColor = show ? ThemeColorExtensions.ToCGColorFromColor(color) : ThemeColorExtensions.ToCGColor(ThemeArgs.ControlBackground);
                _popUpButton.OverlayColor = show ? ContrastingColour(color) : ThemeColorExtensions.ToCGColor(ThemeArgs.ControlForeground);
            });
        }

        void SetColor(Color color)
        {
            // Writes through reflection. If the view model raises a change notice for this
            // property, the subscription set up in the constructor calls UpdateView.
            _colorProperty?.SetValue(_viewModel, color);
        }

        NSView CreateNSView(Color color)
        {
            // Every swatch is built with OnColorClicked as its click callback, so a swatch click
            // sets the colour and dismisses the popup.
            var view = new ThemedLabelView(color, OnColorClicked);
            return view;
        }

        void LayoutColoursCollections()
        {
            // Stacks the standard grid, label and channel grid down the left, 9 in from the edge.
            // Box width is 9 + 238 + 9 = 256, and the bottom row matches it with 9 + 190 + 10 + 38
            // + 9 = 256.
            var constraints = new[]
            {
                NSLayoutConstraint.Create(_standardColours,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    _separatorsBox,
                    NSLayoutAttribute.Top,
                    1,
                    10),
                NSLayoutConstraint.Create(_standardColours,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    _separatorsBox,
                    NSLayoutAttribute.Left,
                    1,
                    9),
                NSLayoutConstraint.Create(_standardColours,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    _separatorsBox,
                    NSLayoutAttribute.Right,
                    1,
                    -9),
                NSLayoutConstraint.Create(_standardColours,
                    NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal,
                    1.0f,
                    238.0f),
                NSLayoutConstraint.Create(_channelColoursLabel,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    _standardColours,
                    NSLayoutAttribute.Bottom,
                    1,
                    15),
                NSLayoutConstraint.Create(_channelColoursLabel,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    _separatorsBox,
                    NSLayoutAttribute.Left,
                    1,
                    9),
                NSLayoutConstraint.Create(_customColours,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    _channelColoursLabel,
                    NSLayoutAttribute.Bottom,
                    1,
                    5),
                NSLayoutConstraint.Create(_customColours,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    _separatorsBox,
                    NSLayoutAttribute.Left,
                    1,
                    9),
                NSLayoutConstraint.Create(_customColours,
                    NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal,
                    1.0f,
                    190.0f),
                NSLayoutConstraint.Create(_popUpButton,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    _customColours,
                    NSLayoutAttribute.Top,
                    1,
                    0),
                NSLayoutConstraint.Create(_popUpButton,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    _customColours,
                    NSLayoutAttribute.Right,
                    1,
                    10),
                NSLayoutConstraint.Create(_popUpButton,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    _separatorsBox,
                    NSLayoutAttribute.Right,
                    1,
                    -9),
                NSLayoutConstraint.Create(_popUpButton,
                    NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal,
                    1.0f,
                    38.0f),
                NSLayoutConstraint.Create(_popUpButton,
                    NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    1.0f,
                    20.0f),
                NSLayoutConstraint.Create(_popUpButton,
                    NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal,
                    _separatorsBox,
                    NSLayoutAttribute.Bottom,
                    1,
                    -10)
            };
            // The custom button's bottom constraint ties the box's height to the content, so the
            // popup is sized by these rules.
            _separatorsBox.AddConstraints(constraints);
        }

        void ShowMenu(object sender, EventArgs e)
        {
            // Builds the popup content on the first click only; later clicks reuse it.
            if (_separatorsBox == null)
            {
                ContentForMenu();
            }

            // Records the colour from before the pick, so ColorPopoverClosedWithoutSelection can
            // restore it.
            _selectedColor = _currentColor;
            SetColorChosen(false);
            _menu.OnParentClick();
        }

        /// <summary>
        /// Weights the channels 0.299, 0.587 and 0.114 and picks black text above 186, otherwise
        /// white. For example, 255,255,255 sums to 255 and gets black, while 255,0,0 sums to about
        /// 76 and gets white.
        /// </summary>
        CGColor ContrastingColour(Color color) =>
            color.R * 0.299 + color.G * 0.587 + color.B * 0.114 > 186 ? ThemeColorExtensions.ToCGColorFromNSColor(NSColor.Black) : ThemeColorExtensions.ToCGColorFromNSColor(NSColor.White);

        void Cleanup()
        {
            // Nothing to close when the custom colour well was never created.
            if (_customColorWell == null)
            {
                return;
            }

            // Closes the shared panel and deactivates the well, so a later panel choice no longer
            // reaches this view, then drops the Activated handler.
            NSColorPanel.SharedColorPanel.Close();
            _customColorWell.Deactivate();
            _customColorWell.Activated -= CustomColorWell_OnActivated;
        }
    }
}
