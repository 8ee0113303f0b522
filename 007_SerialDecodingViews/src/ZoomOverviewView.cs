/*
 * Builds a pinned popup that shows a zoom overview image of a graph, with horizontal and vertical
 * zoom controls, and passes the user's actions on it to a ZoomOverviewViewModel. The constructor
 * builds two stacked layouts. The expanded one holds the image, both sliders, zoom buttons, labels
 * and a tool strip; the compact one is a single row with horizontal zoom only. It then binds both
 * layouts to the view model and subscribes to slider and popup events. Values come back through
 * AttachMethodUp callbacks that set sliders, labels, the image and the cursor, while mouse events
 * over the image are converted to pixel coordinates and sent through MouseEvent. _windowScale is
 * shared by every size and point conversion, so the pixel size sent to the view model and the
 * tracking area follow the window's backing scale.
 */
namespace SerialDecodingViews
{
    using AppKit;
    using CoreGraphics;
    using Velbebex.Common.Types.Drawing;
    using Velbebex.Common.Types.Drawing.Interfaces;
    using Velbebex.Common.Types.Engineering;
    using Velbebex.Common.Types.Mouse;
    using Velbebex.Interfaces.Drawing;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.Cocoa;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.ViewLocation;
    using Velbebex.Services.Engineering;
    using Velbebex.Services.Themes;
    using Velbebex.ViewModels.Graph;
    using System;
    using System.Linq;
    using System.Reactive.Disposables;

    /// <summary>
    /// Popup built on PopupContainer; collapsing and expanding the popup decides which of the two
    /// inner layouts gets height, through the Closed and Expanded events handled below.
    /// </summary>
    public class ZoomOverviewView
        : PopupContainer
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor and used by every binding and handler; OnConcealed still
        /// checks it for null before use.
        /// </summary>
        ZoomOverviewViewModel _viewModel;

        /// <summary>
        /// Collects the command bindings, property attachments and both tool strips, so that
        /// Dispose releases them all in one call.
        /// </summary>
        readonly CompositeDisposable _disposables
            = new CompositeDisposable();

        /// <summary>
        /// Field initializers run before the constructor body, so this is resolved before any view
        /// is built; its MainView is read once to find the window whose backing scale is used.
        /// </summary>
        IViewLocator _viewLocator =
            Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        /// <summary>
        /// Shows the rendered overview and fills _overviewWrapper; it is the owner object of the
        /// tracking area and the only view MouseMoved forwards events for.
        /// </summary>
        ImageView _overviewImage;
        /// <summary>
        /// Container whose frame size, multiplied by _windowScale, is the pixel size given to the
        /// view model.
        /// </summary>
        NSView _overviewWrapper;
        /// <summary>
        /// Two layouts stacked inside ThemedBody; at most one of them is collapsed to zero height
        /// by the matching constraint below.
        /// </summary>
        NSView _expandedView;
        NSView _compactView;
        /// <summary>
        /// Rebuilt by ResetTrackingArea whenever the size or window changes; the old area is
        /// removed first, so only one is registered at a time.
        /// </summary>
        NSTrackingArea _trackingArea;
        /// <summary>
        /// Zero-height constraints created in InitialiseView but not added there; ShowCompactView
        /// and ShowExpandedView add or remove them to collapse one layout.
        /// </summary>
        NSLayoutConstraint _expandedHeightConstraint;
        NSLayoutConstraint _compactHeightConstraint;
        /// <summary>
        /// Main window when the locator's MainView is an NSWindow, otherwise null; every use of it
        /// checks for null first.
        /// </summary>
        NSWindow _window;

        /// <summary>
        /// Controls of the expanded layout; the X and Y pairs are bound to separate view model
        /// commands in BindViewModel.
        /// </summary>
        ThemedButton3 _zoomOutXButton;
        ThemedButton3 _zoomInXButton;
        ThemedButton3 _zoomOutYButton;
        ThemedButton3 _zoomInYButton;
        ThemedButton3 _undoButton;
        ThemedButton3 _resetViewButton;
        InfoPopoverButton _helpButton;
        ThemedSlider _zoomX;
        ThemedSlider _zoomY;
        ThemedTextField2 _zoomXText;
        ThemedTextField2 _zoomYText;
        BoundView<ZoomOverviewViewModel> _toolButtons;

        /// <summary>
        /// Compact layout controls, bound to the same X zoom, undo and reset commands as their
        /// expanded counterparts, so both layouts drive one view model state.
        /// </summary>
        ThemedButton3 _compactZoomOutButton;
        ThemedButton3 _compactZoomInButton;
        ThemedButton3 _compactUndoButton;
        ThemedButton3 _compactResetViewButton;
        ThemedSlider _compactZoomX;
        BoundView<ZoomOverviewViewModel> _compactToolButtons;

        /// <summary>
        /// True between MouseEntered and MouseExited; keeps repeated enter events from raising
        /// IsHoverChanged(true) more than once.
        /// </summary>
        bool _mouseHover;

        /// <summary>
        /// Raised when the pointer comes over the overview (true) or leaves it (false).
        /// </summary>
        public event Action<bool> IsHoverChanged;
        /// <summary>
        /// Backing scale factor of the window, turning points into pixels; stays 1 when no window
        /// was found. At scale 2, a 260 by 160 point wrapper becomes a 520 by 320 pixel size.
        /// </summary>
        nfloat _windowScale = (nfloat)1;

        #endregion

        #region Construction

        /// <summary>
        /// The order of steps matters: controls must exist before BindViewModel binds them, and
        /// _window must be set before BindViewModel, which hooks the backing-property handler only
        /// when a window was found.
        /// </summary>
        public ZoomOverviewView(ZoomOverviewViewModel viewModel)
        {
            _viewModel = viewModel;

            InitialiseView();

            if(_viewLocator.MainView is NSWindow window)
            {
                _window = window;
                _windowScale = _window.BackingScaleFactor;
            }

            BindViewModel();

            SubscribeEvents();

            // Called last, after every binding and handler is in place, so whatever the view model
            // raises from it lands on handlers that already exist.
            _viewModel.Invalidate();
        }

        #endregion

        #region Private Methods    

        /// <summary>
        /// Builds both layouts and stacks them in ThemedBody: the expanded one on top, its bottom
        /// tied to the compact one's top, and the compact one pinned to the bottom. Neither has a
        /// fixed height here, so which one takes the space is decided later by the zero-height
        /// constraints.
        /// </summary>
        void InitialiseView()
        {
            InitialiseExpandedView();

            InitialiseCompactView();

            // Both layouts must be subviews of ThemedBody before constraints that relate them to
            // it are added.
            ThemedBody.AddSubview(_expandedView);
            ThemedBody.AddSubview(_compactView);

            // Height equal to the constant 0 with no second item; adding one of these to its view
            // collapses that view to nothing.
            _expandedHeightConstraint = NSLayoutConstraint.Create(_expandedView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 0);
            _compactHeightConstraint = NSLayoutConstraint.Create(_compactView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 0);

            ThemedBody.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_expandedView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ThemedBody, NSLayoutAttribute.Top, (nfloat)1, 0),
                NSLayoutConstraint.Create(_expandedView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ThemedBody, NSLayoutAttribute.Left, (nfloat)1, 0),
                NSLayoutConstraint.Create(_expandedView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ThemedBody, NSLayoutAttribute.Right, (nfloat)1, 0),
                NSLayoutConstraint.Create(_expandedView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _compactView, NSLayoutAttribute.Top, (nfloat)1, 0),
                NSLayoutConstraint.Create(_compactView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ThemedBody, NSLayoutAttribute.Left, (nfloat)1, 0),
                NSLayoutConstraint.Create(_compactView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ThemedBody, NSLayoutAttribute.Right, (nfloat)1, 0),
                NSLayoutConstraint.Create(_compactView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ThemedBody, NSLayoutAttribute.Bottom, (nfloat)1, 0),
            });
        }

        /// <summary>
        /// Sets popup sizes and styling on the base, 300 by 260 open and 300 by 36 collapsed, then
        /// assembles the expanded layout. The Y controls run down the left of the image, the X
        /// controls sit under it, the tool strip sits under those and is centred on them, and the
        /// zoom labels occupy the bottom-left corner beside the strip.
        /// </summary>
        void InitialiseExpandedView()
        {
            ThemedBody.BorderTheme = (ThemeArgs)8;
            ThemedBody.BackgroundTheme = (ThemeArgs)10;
            ThemedBody.BorderWidth = 1;
            ContentWidth = 300;
            ContentHeight = 260;
            CollapsedWidth = 300;
            CollapsedHeight = 36;
            IsPinned = true;
            IsBordered = true;

            // Requests a constraint update after the size properties have been changed.
            UpdateConstraints();

            // Sets _overviewWrapper and _overviewImage; the fields are used below rather than the
            // returned view.
            CreateOverviewWrapper();

            var zoomYControls = CreateZoomYControls();
            var zoomXControls = CreateZoomXControls();
            var zoomLabels = CreateZoomLabels();
            var toolBar = CreateToolBar();

            _expandedView = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            _expandedView.AddSubview(zoomYControls);
            _expandedView.AddSubview(zoomXControls);
            _expandedView.AddSubview(zoomLabels);
            _expandedView.AddSubview(_overviewWrapper);
            _expandedView.AddSubview(toolBar);

            // The wrapper's bottom has no direct constraint: its height is whatever remains after
            // the X controls and tool strip, stacked below it with 3 point gaps, reach down to 6
            // points above the layout bottom. The Y controls end 3 points above the wrapper's
            // bottom, so the vertical slider stretches with the image.
            _expandedView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(zoomLabels, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _expandedView, NSLayoutAttribute.Left, (nfloat)1, 6),
                NSLayoutConstraint.Create(zoomLabels, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _expandedView, NSLayoutAttribute.Bottom, (nfloat)1, -6),
                NSLayoutConstraint.Create(zoomLabels, NSLayoutAttribute.Right, NSLayoutRelation.Equal, toolBar, NSLayoutAttribute.Left, (nfloat)1, 3),
                NSLayoutConstraint.Create(zoomLabels, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 30),

                NSLayoutConstraint.Create(zoomYControls, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _expandedView, NSLayoutAttribute.Top, (nfloat)1, 6),
                NSLayoutConstraint.Create(zoomYControls, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _expandedView, NSLayoutAttribute.Left, (nfloat)1, 6),
                NSLayoutConstraint.Create(zoomYControls, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _overviewWrapper, NSLayoutAttribute.Bottom, (nfloat)1, -3),

                NSLayoutConstraint.Create(_overviewWrapper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _expandedView, NSLayoutAttribute.Top, (nfloat)1, 0),
                NSLayoutConstraint.Create(_overviewWrapper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, zoomYControls, NSLayoutAttribute.Right, (nfloat)1, 0),
                NSLayoutConstraint.Create(_overviewWrapper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _expandedView, NSLayoutAttribute.Right, (nfloat)1, 0),

                NSLayoutConstraint.Create(zoomXControls, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _overviewWrapper, NSLayoutAttribute.Left, (nfloat)1, 6),
                NSLayoutConstraint.Create(zoomXControls, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _overviewWrapper, NSLayoutAttribute.Right, (nfloat)1, -6),
                NSLayoutConstraint.Create(zoomXControls, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _overviewWrapper, NSLayoutAttribute.Bottom, (nfloat)1, 3),

                NSLayoutConstraint.Create(toolBar, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, zoomXControls, NSLayoutAttribute.CenterX, (nfloat)1, 0),
                NSLayoutConstraint.Create(toolBar, NSLayoutAttribute.Top, NSLayoutRelation.Equal, zoomXControls, NSLayoutAttribute.Bottom, (nfloat)1, 3),
                NSLayoutConstraint.Create(toolBar, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _expandedView, NSLayoutAttribute.Bottom, (nfloat)1, -6),
            });
        }

        /// <summary>
        /// Creates the image view inside a wrapper that it fills on all four edges.
        /// InterpolationQuality None scales the image without smoothing, keeping pixel edges sharp.
        /// </summary>
        NSView CreateOverviewWrapper()
        {
            _overviewImage = new ImageView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                InterpolationQuality = CGInterpolationQuality.None,
            };

            _overviewWrapper = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            _overviewWrapper.AddSubview(_overviewImage);

            _overviewWrapper.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_overviewWrapper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _overviewImage, NSLayoutAttribute.Left, (nfloat)1, 0),
                NSLayoutConstraint.Create(_overviewWrapper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _overviewImage, NSLayoutAttribute.Top, (nfloat)1, 0),
                NSLayoutConstraint.Create(_overviewWrapper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _overviewImage, NSLayoutAttribute.Right, (nfloat)1, 0),
                NSLayoutConstraint.Create(_overviewWrapper, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _overviewImage, NSLayoutAttribute.Bottom, (nfloat)1, 0),
            });

            // UpdateSize reads this frame, so it has a non-zero size before Auto Layout solves the
            // constraints and replaces it.
            _overviewWrapper.SetFrameSize(new CGSize(260, 160));

            return _overviewWrapper;
        }

        /// <summary>
        /// Builds the expanded tool row: the bound tool strip at the left, then undo and reset
        /// buttons of 32 by 22 points, then the help button, whose right edge may come no closer
        /// than 3 points to the row's edge. The row's height comes from the tool strip, which is
        /// pinned to its top and bottom.
        /// </summary>
        NSView CreateToolBar()
        {
            var root = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // Strip of tool buttons tied to the view model; it is filled in BindViewModel and
            // released through _disposables.
            _toolButtons = new BoundView<ZoomOverviewViewModel>(_viewModel, default(BindingMode), 2);

            _disposables.Add(_toolButtons);

            root.AddSubview(_toolButtons);

            _undoButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IconName = "IconsImages.Zoom_Undo_alpha_104x64",
                ImageSize = new CGSize(49, 49),
                BorderWidth = 0,
                BackgroundTheme = ThemeArgs.FgColour07
            };

            root.AddSubview(_undoButton);

            _resetViewButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IconName = "IconsImages.Zoom_ResetView_alpha_104x64",
                ImageSize = new CGSize(49, 49),
                BorderWidth = 0,
                BackgroundTheme = ThemeArgs.FgColour07
            };

            root.AddSubview(_resetViewButton);

            // Help button tied to a context help key; no width or height is set here, so its own
            // content decides its size.
            _helpButton = new InfoPopoverButton(
                "ContextHelp.ZoomOverview",
                "IconsImages.General_InfoButton_alpha_40x40");

            root.AddSubview(_helpButton);

            root.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_toolButtons, NSLayoutAttribute.Top, NSLayoutRelation.Equal, root, NSLayoutAttribute.Top, (nfloat)1, 0),
                NSLayoutConstraint.Create(_toolButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, root, NSLayoutAttribute.Bottom, (nfloat)1, 0),
                NSLayoutConstraint.Create(_toolButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, root, NSLayoutAttribute.Left, (nfloat)1, 0),

                NSLayoutConstraint.Create(_undoButton, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _toolButtons, NSLayoutAttribute.CenterY, (nfloat)1, 0),
                NSLayoutConstraint.Create(_undoButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _toolButtons, NSLayoutAttribute.Right, (nfloat)1, 20),
                NSLayoutConstraint.Create(_undoButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, (nfloat)1, 32),
                NSLayoutConstraint.Create(_undoButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 22),

                NSLayoutConstraint.Create(_resetViewButton, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _toolButtons, NSLayoutAttribute.CenterY, (nfloat)1, 0),
                NSLayoutConstraint.Create(_resetViewButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _undoButton, NSLayoutAttribute.Right, (nfloat)1, 0),
                NSLayoutConstraint.Create(_resetViewButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, (nfloat)1, 32),
                NSLayoutConstraint.Create(_resetViewButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 22),

                NSLayoutConstraint.Create(_helpButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _resetViewButton, NSLayoutAttribute.Right, (nfloat)1, 10),
                NSLayoutConstraint.Create(_helpButton, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, root, NSLayoutAttribute.CenterY, (nfloat)1, 0),
                NSLayoutConstraint.Create(_helpButton, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, root, NSLayoutAttribute.Right, (nfloat)1, -3),
            });

            return root;
        }

        /// <summary>
        /// Two read-only labels, Y above X with a 2 point overlap, both left-aligned in the
        /// container with text aligned right, and allowed to be narrower than the container.
        /// </summary>
        NSView CreateZoomLabels()
        {
            var root = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            _zoomXText = new ThemedTextField2()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Bordered = false,
                Alignment = NSTextAlignment.Right,
                Editable = false,
                Enabled = false,
                Bezeled = false,
                UsesSingleLineMode = true,
                DrawsBackground = false,
                Font = AppFonts.SystemFontSmall
            };

            _zoomYText = new ThemedTextField2()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Bordered = false,
                Alignment = NSTextAlignment.Right,
                Editable = false,
                Enabled = false,
                Bezeled = false,
                UsesSingleLineMode = true,
                DrawsBackground = false,
                Font = AppFonts.SystemFontSmall
            };

            // Priority 1000 keeps the layout from squeezing either label narrower than its text.
            _zoomXText.SetContentCompressionResistancePriority(1000, NSLayoutConstraintOrientation.Horizontal);
            _zoomYText.SetContentCompressionResistancePriority(1000, NSLayoutConstraintOrientation.Horizontal);

            root.AddSubview(_zoomXText);
            root.AddSubview(_zoomYText);

            root.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_zoomYText, NSLayoutAttribute.Top, NSLayoutRelation.Equal, root, NSLayoutAttribute.Top, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomYText, NSLayoutAttribute.Left, NSLayoutRelation.Equal, root, NSLayoutAttribute.Left, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomYText, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, root, NSLayoutAttribute.Right, (nfloat)1, 0),

                NSLayoutConstraint.Create(_zoomXText, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _zoomYText, NSLayoutAttribute.Bottom, (nfloat)1, -2),
                NSLayoutConstraint.Create(_zoomXText, NSLayoutAttribute.Left, NSLayoutRelation.Equal, root, NSLayoutAttribute.Left, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomXText, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, root, NSLayoutAttribute.Right, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomXText, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, root, NSLayoutAttribute.Bottom, (nfloat)1, 0),
            });

            return root;
        }

        /// <summary>
        /// Vertical column: the zoom-in button on top and the zoom-out button at the bottom, both
        /// 26 point squares that set the column width, with the vertical slider stretched between
        /// them and 3 point gaps.
        /// </summary>
        NSView CreateZoomYControls()
        {
            var root = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            _zoomInYButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IconName = "IconsImages.Zoom_UpButtonPlus_alpha_40x40",
                ImageSize = new CGSize(51, 51),
                RoundedCornerRadius = 26 / 2,
            };

            _zoomOutYButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IconName = "IconsImages.Zoom_DownButtonMinus_alpha_40x40",
                ImageSize = new CGSize(51, 51),
                RoundedCornerRadius = 26 / 2,
            };

            // The 0 to 1 range is only a starting value; SetMaxZoomY replaces the maximum once the
            // view model reports its limit.
            _zoomY = new ThemedSlider()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                MinValue = 0,
                MaxValue = 1,
                IsVertical = 1
            };

            root.AddSubview(_zoomInYButton);
            root.AddSubview(_zoomOutYButton);
            root.AddSubview(_zoomY);

            root.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_zoomInYButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, root, NSLayoutAttribute.Top, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomInYButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, root, NSLayoutAttribute.Left, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomInYButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, root, NSLayoutAttribute.Right, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomInYButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, (nfloat)1, 26),
                NSLayoutConstraint.Create(_zoomInYButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 26),

                NSLayoutConstraint.Create(_zoomY, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _zoomInYButton, NSLayoutAttribute.Bottom, (nfloat)1, 3),
                NSLayoutConstraint.Create(_zoomY, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _zoomOutYButton, NSLayoutAttribute.Top, (nfloat)1, -3),
                NSLayoutConstraint.Create(_zoomY, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, root, NSLayoutAttribute.CenterX, (nfloat)1, 0),

                NSLayoutConstraint.Create(_zoomOutYButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, root, NSLayoutAttribute.Left, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomOutYButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, root, NSLayoutAttribute.Right, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomOutYButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, root, NSLayoutAttribute.Bottom, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomOutYButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, (nfloat)1, 26),
                NSLayoutConstraint.Create(_zoomOutYButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 26),
            });

            return root;
        }

        /// <summary>
        /// Horizontal counterpart of CreateZoomYControls: zoom-out at the left, zoom-in at the
        /// right and the slider between them; the buttons' 26 point height sets the row height.
        /// </summary>
        NSView CreateZoomXControls()
        {
            var root = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            _zoomOutXButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IconName = "IconsImages.Zoom_DownButtonMinus_alpha_40x40",
                ImageSize = new CGSize(51, 51),
                RoundedCornerRadius = 26 / 2,
            };

            _zoomInXButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IconName = "IconsImages.Zoom_UpButtonPlus_alpha_40x40",
                ImageSize = new CGSize(51, 51),
                RoundedCornerRadius = 26 / 2,
            };

            // Slider positions are indices mapped through OneTwoFiveScaler, not zoom factors;
            // SetMaxZoomX replaces the maximum of 1 later.
            _zoomX = new ThemedSlider()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                MinValue = 0,
                MaxValue = 1
            };

            root.AddSubview(_zoomInXButton);
            root.AddSubview(_zoomOutXButton);
            root.AddSubview(_zoomX);

            root.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_zoomInXButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, root, NSLayoutAttribute.Top, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomInXButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, root, NSLayoutAttribute.Right, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomInXButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, root, NSLayoutAttribute.Bottom, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomInXButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, (nfloat)1, 26),
                NSLayoutConstraint.Create(_zoomInXButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 26),

                NSLayoutConstraint.Create(_zoomX, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _zoomOutXButton, NSLayoutAttribute.Right, (nfloat)1, 3),
                NSLayoutConstraint.Create(_zoomX, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _zoomInXButton, NSLayoutAttribute.Left, (nfloat)1, -3),
                NSLayoutConstraint.Create(_zoomX, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, root, NSLayoutAttribute.CenterY, (nfloat)1, 0),

                NSLayoutConstraint.Create(_zoomOutXButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, root, NSLayoutAttribute.Top, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomOutXButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, root, NSLayoutAttribute.Left, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomOutXButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, root, NSLayoutAttribute.Bottom, (nfloat)1, 0),
                NSLayoutConstraint.Create(_zoomOutXButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, (nfloat)1, 26),
                NSLayoutConstraint.Create(_zoomOutXButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 26),
            });

            return root;
        }

        /// <summary>
        /// Builds the one-row compact layout, left to right: tool strip 66 points wide, zoom-out, X
        /// slider, zoom-in, undo, reset. Each item is centred vertically with at least 3 points
        /// above and below, and the slider has no width of its own, so it takes whatever the
        /// fixed-size items leave.
        /// </summary>
        void InitialiseCompactView()
        {
            _compactView = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // Second strip tied to the same view model; BindViewModel gives it the same two tool
            // buttons as the expanded strip.
            _compactToolButtons = new BoundView<ZoomOverviewViewModel>(_viewModel, default(BindingMode), 2);

            _disposables.Add(_compactToolButtons);

            _compactView.AddSubview(_compactToolButtons);

            _compactZoomOutButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IconName = "IconsImages.Zoom_DownButtonMinus_alpha_40x40",
                ImageSize = new CGSize(51, 51),
                RoundedCornerRadius = 26 / 2,
                Font = AppFonts.SystemFontLarge
            };

            _compactView.AddSubview(_compactZoomOutButton);

            _compactZoomInButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IconName = "IconsImages.Zoom_UpButtonPlus_alpha_40x40",
                ImageSize = new CGSize(51, 51),
                RoundedCornerRadius = 26 / 2,
                Font = AppFonts.SystemFontLarge
            };

            _compactView.AddSubview(_compactZoomInButton);

            _compactUndoButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IconName = "IconsImages.Zoom_Undo_alpha_104x64",
                ImageSize = new CGSize(49, 49),
                BorderWidth = 0,
                BackgroundTheme = ThemeArgs.FgColour07
            };

            _compactView.AddSubview(_compactUndoButton);

            _compactResetViewButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IconName = "IconsImages.Zoom_ResetView_alpha_104x64",
                ImageSize = new CGSize(49, 49),
                BorderWidth = 0,
                BackgroundTheme = ThemeArgs.FgColour07
            };

            _compactView.AddSubview(_compactResetViewButton);

            _compactZoomX = new ThemedSlider()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                MinValue = 0,
                MaxValue = 1
            };

            _compactView.AddSubview(_compactZoomX);

            // The only horizontal chain runs from the left edge through the strip, zoom-out,
            // slider, zoom-in, undo and reset to the right edge, so all of them must stay in it
            // for the row to resolve.
            _compactView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_compactToolButtons, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, _compactView, NSLayoutAttribute.Top, (nfloat)1, 3),
                NSLayoutConstraint.Create(_compactToolButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _compactView, NSLayoutAttribute.Left, (nfloat)1, 3),
                NSLayoutConstraint.Create(_compactToolButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, _compactView, NSLayoutAttribute.Bottom, (nfloat)1, -3),
                NSLayoutConstraint.Create(_compactToolButtons, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _compactView, NSLayoutAttribute.CenterY, (nfloat)1, 0),
                NSLayoutConstraint.Create(_compactToolButtons, NSLayoutAttribute.Width, NSLayoutRelation.Equal, (nfloat)1, 66),

                NSLayoutConstraint.Create(_compactZoomOutButton, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, _compactView, NSLayoutAttribute.Top, (nfloat)1, 3),
                NSLayoutConstraint.Create(_compactZoomOutButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _compactToolButtons, NSLayoutAttribute.Right, (nfloat)1, 3),
                NSLayoutConstraint.Create(_compactZoomOutButton, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, _compactView, NSLayoutAttribute.Bottom, (nfloat)1, -3),
                NSLayoutConstraint.Create(_compactZoomOutButton, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _compactView, NSLayoutAttribute.CenterY, (nfloat)1, 0),
                NSLayoutConstraint.Create(_compactZoomOutButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, (nfloat)1, 26),
                NSLayoutConstraint.Create(_compactZoomOutButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 26),

                NSLayoutConstraint.Create(_compactZoomX, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _compactZoomOutButton, NSLayoutAttribute.Right, (nfloat)1, 0),
                NSLayoutConstraint.Create(_compactZoomX, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _compactZoomInButton, NSLayoutAttribute.Left, (nfloat)1, 0),
                NSLayoutConstraint.Create(_compactZoomX, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _compactView, NSLayoutAttribute.CenterY, (nfloat)1, 0),

                NSLayoutConstraint.Create(_compactZoomInButton, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, _compactView, NSLayoutAttribute.Top, (nfloat)1, 3),
                NSLayoutConstraint.Create(_compactZoomInButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _compactUndoButton, NSLayoutAttribute.Left, (nfloat)1, -3),
                NSLayoutConstraint.Create(_compactZoomInButton, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, _compactView, NSLayoutAttribute.Bottom, (nfloat)1, -3),
                NSLayoutConstraint.Create(_compactZoomInButton, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _compactView, NSLayoutAttribute.CenterY, (nfloat)1, 0),
                NSLayoutConstraint.Create(_compactZoomInButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, (nfloat)1, 26),
                NSLayoutConstraint.Create(_compactZoomInButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 26),

                NSLayoutConstraint.Create(_compactUndoButton, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, _compactView, NSLayoutAttribute.Top, (nfloat)1, 3),
                NSLayoutConstraint.Create(_compactUndoButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _compactResetViewButton, NSLayoutAttribute.Left, (nfloat)1, -2),
                NSLayoutConstraint.Create(_compactUndoButton, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, _compactView, NSLayoutAttribute.Bottom, (nfloat)1, -3),
                NSLayoutConstraint.Create(_compactUndoButton, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _compactZoomInButton, NSLayoutAttribute.CenterY, (nfloat)1, 0),
                NSLayoutConstraint.Create(_compactUndoButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, (nfloat)1, 32),
                NSLayoutConstraint.Create(_compactUndoButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 22),

                NSLayoutConstraint.Create(_compactResetViewButton, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, _compactView, NSLayoutAttribute.Top, (nfloat)1, 3),
                NSLayoutConstraint.Create(_compactResetViewButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _compactView, NSLayoutAttribute.Right, (nfloat)1, -3),
                NSLayoutConstraint.Create(_compactResetViewButton, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, _compactView, NSLayoutAttribute.Bottom, (nfloat)1, -3),
                NSLayoutConstraint.Create(_compactResetViewButton, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _compactZoomInButton, NSLayoutAttribute.CenterY, (nfloat)1, 0),
                NSLayoutConstraint.Create(_compactResetViewButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, (nfloat)1, 32),
                NSLayoutConstraint.Create(_compactResetViewButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (nfloat)1, 22),
            });
        }

        /// <summary>
        /// Connects controls to the view model. Button commands and property attachments go into
        /// _disposables. The Image and Cursor attachments are handed to the view model's
        /// ShouldDispose instead, so this view's Dispose does not release them.
        /// </summary>
        void BindViewModel()
        {
            // Keeps the popup title text in step with the localized string for the given key.
            _disposables.Add(
                this.Localize(() => DisplayText, "Toolbars.Zoom"));

            // The BindCommand results are cast to IDisposable so they can be released with the
            // rest of _disposables.
            _disposables.Add((IDisposable)CommandBindingExtensions.BindCommand(_zoomInXButton, _viewModel.ZoomInX));
            _disposables.Add((IDisposable)CommandBindingExtensions.BindCommand(_zoomOutXButton, _viewModel.ZoomOutX));
            _disposables.Add((IDisposable)CommandBindingExtensions.BindCommand(_zoomInYButton, _viewModel.ZoomInY));
            _disposables.Add((IDisposable)CommandBindingExtensions.BindCommand(_zoomOutYButton, _viewModel.ZoomOutY));
            _disposables.Add((IDisposable)CommandBindingExtensions.BindCommand(_undoButton, _viewModel.UndoZoom));
            _disposables.Add((IDisposable)CommandBindingExtensions.BindCommand(_resetViewButton, _viewModel.ZoomOutFull));

            // Compact buttons reuse the X commands; the compact layout has no Y zoom.
            _disposables.Add((IDisposable)CommandBindingExtensions.BindCommand(_compactZoomInButton, _viewModel.ZoomInX));
            _disposables.Add((IDisposable)CommandBindingExtensions.BindCommand(_compactZoomOutButton, _viewModel.ZoomOutX));
            _disposables.Add((IDisposable)CommandBindingExtensions.BindCommand(_compactUndoButton, _viewModel.UndoZoom));
            _disposables.Add((IDisposable)CommandBindingExtensions.BindCommand(_compactResetViewButton, _viewModel.ZoomOutFull));

            // Each line attaches a setter to a view model property; SetZoomX, SetMaxZoomX,
            // SetZoomY and SetMaxZoomY move the sliders and labels to match.
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.ZoomX, SetZoomX));
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.MaxZoomX, SetMaxZoomX));
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.ZoomY, SetZoomY));
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.MaxZoomY, SetMaxZoomY));

            // Both strips get the same two buttons, marquee and pan, bound to the same commands
            // and checked-state properties; every button is fixed at 32 points wide.
            _toolButtons.Bind(_viewModel.ZoomMarquee, vm => vm.IsZoomMarquee, null, "IconsImages.Zoom_MarqueeTool_alpha_104x64", null, null, true, true, false, -1, 17).FixedWidth = 32;
            _toolButtons.Bind(_viewModel.Pointer, vm => vm.IsPointer, null, "IconsImages.Zoom_PanTool_alpha_104x64", null, null, true, false, true, -1, 17).FixedWidth = 32;

            _compactToolButtons.Bind(_viewModel.ZoomMarquee, vm => vm.IsZoomMarquee, null, "IconsImages.Zoom_MarqueeTool_alpha_104x64", null, null, true, true, false, -1, 17).FixedWidth = 32;
            _compactToolButtons.Bind(_viewModel.Pointer, vm => vm.IsPointer, null, "IconsImages.Zoom_PanTool_alpha_104x64", null, null, true, false, true, -1, 17).FixedWidth = 32;

            // IsEnabledChanged shows or hides the popup whenever the view model's enabled state
            // changes.
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsEnabled, IsEnabledChanged));

            // SetImage takes over each new overview image from the view model.
            _viewModel.ShouldDispose(_viewModel.AttachMethodUp(() => _viewModel.Image, SetImage));

            // Cursor changes from the view model are applied at once; MouseExited applies the same
            // value again.
            _viewModel.ShouldDispose(_viewModel.AttachMethodUp(() => _viewModel.Cursor, cursor => CursorManager.ApplyCursor(cursor)));

            // Only when a window was found; Dispose removes the same handler under the same check.
            if(_window != null)
            {
                _window.DidChangeBackingProperties += Window_DidChangeBackingProperties;
            }
        }

        /// <summary>
        /// Recomputes the pixel size after the window's backing scale changes; moving from scale 1
        /// to scale 2 doubles both sides. Unlike UpdateSize, it sets the size without the zero or
        /// unchanged checks and does not rebuild the tracking area.
        /// </summary>
        void Window_DidChangeBackingProperties(object sender, EventArgs e)
        {
            if(_window == null)
                return;

            _windowScale = _window.BackingScaleFactor;

            // Fractions are truncated by the int casts, as in UpdateSize.
            var size = new Size(
                (int)(_overviewWrapper.Frame.Width * _windowScale),
                (int)(_overviewWrapper.Frame.Height * _windowScale));

            _viewModel.Size = size;
        }

        /// <summary>
        /// Slider handlers are shared by axis; the compact slider uses the X handlers, so either X
        /// slider updates ZoomX. UnsubscribeEvents removes the same set.
        /// </summary>
        void SubscribeEvents()
        {
            Concealed += OnConcealed;
            Closed += ShowCompactView;
            Expanded += ShowExpandedView;

            _zoomY.ScrollDelta += ZoomYSlider_ScrollDelta;
            _zoomY.Activated += ZoomYSlider_Activated;
            _zoomY.Clicked += ZoomYSliderButtonRelease;

            _zoomX.ScrollDelta += ZoomXSlider_ScrollDelta;
            _zoomX.Activated += ZoomXSlider_Activated;
            _zoomX.Clicked += SliderButtonRelease;

            _compactZoomX.ScrollDelta += ZoomXSlider_ScrollDelta;
            _compactZoomX.Activated += ZoomXSlider_Activated;
            _compactZoomX.Clicked += SliderButtonRelease;
        }

        /// <summary>
        /// Mirrors SubscribeEvents handler for handler; called from Dispose.
        /// </summary>
        void UnsubscribeEvents()
        {
            Concealed -= OnConcealed;
            Closed -= ShowCompactView;
            Expanded -= ShowExpandedView;

            _zoomX.ScrollDelta -= ZoomXSlider_ScrollDelta;
            _zoomX.Activated -= ZoomXSlider_Activated;
            _zoomX.Clicked -= SliderButtonRelease;

            _zoomY.ScrollDelta -= ZoomYSlider_ScrollDelta;
            _zoomY.Activated -= ZoomYSlider_Activated;
            _zoomY.Clicked -= ZoomYSliderButtonRelease;

            _compactZoomX.ScrollDelta -= ZoomXSlider_ScrollDelta;
            _compactZoomX.Activated -= ZoomXSlider_Activated;
            _compactZoomX.Clicked -= SliderButtonRelease;
        }

        /// <summary>
        /// Runs on Closed: pins the expanded layout to zero height and frees the compact one, so
        /// the compact row fills ThemedBody. The Contains checks stop a constraint from being added
        /// twice or removed when it is absent.
        /// </summary>
        void ShowCompactView()
        {
            if(!_expandedView.Constraints.Contains(_expandedHeightConstraint))
            {
                _expandedView.AddConstraint(_expandedHeightConstraint);
            }

            if(_compactView.Constraints.Contains(_compactHeightConstraint))
            {
                _compactView.RemoveConstraint(_compactHeightConstraint);
            }
        }

        /// <summary>
        /// Runs on Expanded and does the reverse, then calls UpdateSize, because the wrapper's
        /// frame changes when the expanded layout gets its height back.
        /// </summary>
        void ShowExpandedView()
        {
            if(_expandedView.Constraints.Contains(_expandedHeightConstraint))
            {
                _expandedView.RemoveConstraint(_expandedHeightConstraint);
            }

            if(!_compactView.Constraints.Contains(_compactHeightConstraint))
            {
                _compactView.AddConstraint(_compactHeightConstraint);
            }

            UpdateSize();
        }

        /// <summary>
        /// The slider position is an index; ScaleIndexToValue turns it back into a zoom factor,
        /// stored as a unitless EngineeringNumber. SetZoomX does the reverse mapping when the view
        /// model reports a value.
        /// </summary>
        void ZoomXSlider_Activated(object sender, EventArgs e)
        {
            // Both X sliders send to this handler, so the value is read from the sender rather
            // than from a field.
            var h = sender as ThemedSlider;

            _viewModel.ZoomX = new EngineeringNumber((float)OneTwoFiveScaler.ScaleIndexToValue(h.DoubleValue), EngineeringUnit.Empty);
        }

        /// <summary>
        /// Any positive delta zooms in by one command step; zero or a negative delta zooms out,
        /// whatever the size of the delta.
        /// </summary>
        void ZoomXSlider_ScrollDelta(float xDelta)
        {
            if(xDelta > 0)
            {
                _viewModel.ZoomInX.Execute(null);
                return;
            }

            _viewModel.ZoomOutX.Execute(null);
        }

        /// <summary>
        /// Shared by both X sliders; the Y slider has its own handler that runs the same command.
        /// </summary>
        void SliderButtonRelease()
        {
            _viewModel.ZoomSliderButtonRelease.Execute(null);
        }

        void ZoomYSlider_Activated(object sender, EventArgs e)
        {
            var h = sender as ThemedSlider;

            _viewModel.ZoomY = new EngineeringNumber((float)OneTwoFiveScaler.ScaleIndexToValue(h.DoubleValue), EngineeringUnit.Empty);
        }

        void ZoomYSlider_ScrollDelta(float yDelta)
        {
            if(yDelta > 0)
            {
                _viewModel.ZoomInY.Execute(null);
                return;
            }

            _viewModel.ZoomOutY.Execute(null);
        }

        void ZoomYSliderButtonRelease()
        {
            _viewModel.ZoomSliderButtonRelease.Execute(null);
        }

        /// <summary>
        /// Replaces the tracking area with one sized from the view model's pixel size divided by
        /// _windowScale, which gives points again; 520 by 320 pixels at scale 2 gives 260 by 160
        /// points. The area is added to this view with the image view as owner and reports entry,
        /// exit and movement at all times.
        /// </summary>
        void ResetTrackingArea()
        {
            if(_trackingArea != null)
                RemoveTrackingArea(_trackingArea);

            _trackingArea =
                new NSTrackingArea(
                    new CGRect(0, 0, (nfloat)_viewModel.Size.Width / _windowScale, (nfloat)_viewModel.Size.Height / _windowScale),
                    NSTrackingAreaOptions.ActiveAlways | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved,
                    _overviewImage,
                    null);

            AddTrackingArea(_trackingArea);
        }

        /// <summary>
        /// Rebuilds the tracking area whenever the view moves to a window, or is removed from one.
        /// </summary>
        public override void ViewWillMoveToWindow(NSWindow newWindow)
        {
            ResetTrackingArea();
        }

        /// <summary>
        /// Every frame change of the popup flows into UpdateSize once the base class has applied
        /// the new size.
        /// </summary>
        public override void SetFrameSize(CGSize newSize)
        {
            base.SetFrameSize(newSize);

            UpdateSize();
        }

        /// <summary>
        /// Converts the wrapper's point size to pixels, truncating fractions, and passes it to the
        /// view model only when both sides are positive and the size differs from the current one;
        /// 260.6 by 160 points at scale 2 gives 521 by 320. The tracking area is rebuilt either
        /// way.
        /// </summary>
        void UpdateSize()
        {
            var size = new Size(
                (int)(_overviewWrapper.Frame.Width * _windowScale),
                (int)(_overviewWrapper.Frame.Height * _windowScale));

            if(size.Height > 0 && size.Width > 0 &&
                (size.Width != _viewModel.Size.Width || size.Height != _viewModel.Size.Height))
            {
                _viewModel.Size = size;
            }

            ResetTrackingArea();
        }

        CGPoint ConvertEventPoint(CGPoint ea)
        {
            // A null view means the point is converted from window coordinates into the image
            // view's coordinates.
            var ec = _overviewImage.ConvertPointFromView(ea, null);

            var eb = _overviewImage.Frame;
            // Flips Y against the frame height and then scales to pixels; with a 160 point tall
            // image at scale 2, the point (10, 150) becomes (20, 20).
            ec.Y = eb.Height - ec.Y;
            ec.X *= _windowScale;
            ec.Y *= _windowScale;

            return ec;
        }

        /// <summary>
        /// Reports the release as a point with no button pressed; the base handler still runs
        /// afterwards.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            Velbebex.Common.Types.Drawing.Point ed;
            var ea = ConvertEventPoint(theEvent.LocationInWindow);
            ed = new Velbebex.Common.Types.Drawing.Point((int)ea.X, (int)ea.Y);
            var eb = new MouseInput(ed, MouseButtons.None, 0);

            _viewModel.MouseEvent.Execute(eb);

            base.MouseUp(theEvent);
        }

        /// <summary>
        /// Drags are always reported with the left button, whichever button is held, and the base
        /// handler is not called.
        /// </summary>
        public override void MouseDragged(NSEvent theEvent)
        {
            Velbebex.Common.Types.Drawing.Point ef;
            CGPoint ea;

            ea = ConvertEventPoint(theEvent.LocationInWindow);
            ef = new Velbebex.Common.Types.Drawing.Point((int)ea.X, (int)ea.Y);
            var ed = new MouseInput(ef, MouseButtons.Left, 0);

            _viewModel.MouseEvent.Execute(ed);
        }

        /// <summary>
        /// Raises the hover event only on the first entry; the arrow cursor is set only while
        /// IsTracking is false.
        /// </summary>
        public override void MouseEntered(NSEvent theEvent)
        {
            if(!_mouseHover)
            {
                _mouseHover = true;
                IsHoverChanged?.Invoke(true);
                if(!IsTracking)
                {
                    CursorManager.ApplyCursor(Cursors.Arrow);
                }
            }
        }

        /// <summary>
        /// Always clears the hover flag and raises false, then restores the cursor the view model
        /// last chose.
        /// </summary>
        public override void MouseExited(NSEvent theEvent)
        {
            _mouseHover = false;
            IsHoverChanged?.Invoke(false);

            CursorManager.ApplyCursor(_viewModel.Cursor);
        }

        /// <summary>
        /// Forwards movement only when the top-most view under the pointer is the image itself, so
        /// movement over buttons, sliders or labels is not reported. Coordinates are converted the
        /// same way as for releases and drags.
        /// </summary>
        public override void MouseMoved(NSEvent theEvent)
        {
            Velbebex.Common.Types.Mouse.MouseInput h;
            Velbebex.Common.Types.Drawing.Point i;

            var g = theEvent.Window.ContentView.HitTest(theEvent.LocationInWindow);

            if(!object.Equals(_overviewImage, g))
                return;

            var f = ConvertEventPoint(theEvent.LocationInWindow);

            i = new Velbebex.Common.Types.Drawing.Point((int)f.X, (int)f.Y);

            h = new Velbebex.Common.Types.Mouse.MouseInput(i, MouseButtons.None, 0);

            _viewModel.MouseEvent.Execute(h);
        }

        /// <summary>
        /// Runs when the popup is concealed and asks the view model to close the overview.
        /// </summary>
        void OnConcealed()
        {
            var b = _viewModel;

            if(b is null)
                return;
            b.CloseOverview.Execute(null);
        }

        #endregion

        /// <summary>
        /// Releases the event handlers first, then the window handler, the image currently shown
        /// and everything in _disposables, and finally calls the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                UnsubscribeEvents();

                if(_window != null)
                {
                    _window.DidChangeBackingProperties -= Window_DidChangeBackingProperties;
                }

                // The image last set by SetImage; SetImage disposes the one before it on each
                // update.
                _overviewImage.Image?.Dispose();

                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Moves both X sliders to the index for the zoom value and shows the value with one
        /// decimal, so 2.5 becomes "x2.5"; the N1 format follows the current culture. A null value
        /// leaves the controls unchanged.
        /// </summary>
        void SetZoomX(EngineeringNumber x)
        {
            if(null == x)
                return;

            _zoomX.DoubleValue = (double)OneTwoFiveScaler.ScaleValueToIndex((double)x.Value);
            _compactZoomX.DoubleValue = (double)OneTwoFiveScaler.ScaleValueToIndex((double)x.Value);
            _zoomXText.StringValue = "x" + x.Value.ToString("N1");
        }

        /// <summary>
        /// Limits below 1 are ignored, so the maximum is never set from a zoom limit under 1; both
        /// X sliders get the same maximum index.
        /// </summary>
        void SetMaxZoomX(double i)
        {
            if(i < 1)
                return;

            _zoomX.MaxValue = OneTwoFiveScaler.ScaleValueToIndex(i);
            _compactZoomX.MaxValue = OneTwoFiveScaler.ScaleValueToIndex(i);
        }

        /// <summary>
        /// Y counterpart of SetZoomX; only the expanded layout has a Y slider and label.
        /// </summary>
        void SetZoomY(EngineeringNumber y)
        {
            if(null == y)
                return;

            _zoomY.DoubleValue = (double)OneTwoFiveScaler.ScaleValueToIndex((double)y.Value);
            _zoomYText.StringValue = "x" + y.Value.ToString("N1");
        }

        /// <summary>
        /// Same rule as SetMaxZoomX, applied to the single Y slider.
        /// </summary>
        void SetMaxZoomY(double j)
        {
            if(j < 1)
                return;

            _zoomY.MaxValue = OneTwoFiveScaler.ScaleValueToIndex(j);
        }

        /// <summary>
        /// When the view model becomes enabled the popup is dismissed, otherwise it is hidden; the
        /// frame is refreshed in both cases.
        /// </summary>
        void IsEnabledChanged(bool nowIsEnabled)
        {
            if(nowIsEnabled)
            {
                Dismiss();
            }
            else
            {
                Hide();
            }

            RefreshFrame();
        }

        /// <summary>
        /// Converts the view model's image to a CGImage for the image view, disposing the previous
        /// one first, then disposes the incoming image, so the caller must not use it after this
        /// call. A null image keeps the current picture.
        /// </summary>
        void SetImage(Velbebex.Common.Types.Drawing.Interfaces.IImage z)
        {
            if(null == z)
                return;

            _overviewImage.Image?.Dispose();
            _overviewImage.Image =
                ThemeColorExtensions.ToCGImage(z);

            ((IDisposable)z).Dispose();
        }
    }
}
