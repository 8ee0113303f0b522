/*
 * Hosts the main application window on macOS: it builds the toolbar tray, properties sheet,
 * options panel, docked panel and viewport grid from the main window view model, pins them with
 * Auto Layout, and overlays a dimming lightbox view. Views are created through the resolved view
 * locator, and each view, subscription and binding goes into one CompositeDisposable that Dispose
 * releases. The title is drawn by a themed text field placed as a titlebar accessory, and the
 * toolbar's top offset follows that field's height in and out of full screen. Zoom state flows
 * back to the view model, key-ups go to the keyboard service, and closing can wait on a
 * confirmation dialog.
 */
using Velbebex.MVVM;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.DockedPanel;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Toolbars;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace SerialDecodingViews
{
    public class MainWindow2 : AppKit.NSWindow
    {
        /// <summary>
        /// Owns every subview, subscription and localisation binding made in the constructor and
        /// SetupTitle; disposing it once in Dispose tears all of them down.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private ThemedTextField2 _titleField;
        readonly AppKit.NSView _lightBox;

        /// <summary>
        /// Top constraint of the toolbar tray, kept so the full-screen handlers can change its
        /// constant when the title field is hidden or shown.
        /// </summary>
        readonly AppKit.NSLayoutConstraint _titleFieldLayoutAttribute;

        readonly Velbebex.MVVM.Interfaces.IKeyboardService _keyboardService = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.IKeyboardService>();

        readonly Velbebex.Interfaces.UI.UIMessages.IMessageService _messageService = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.Interfaces.UI.UIMessages.IMessageService>();

        readonly Velbebex.MVVM.Interfaces.ISynchronizer _synchronizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer>();

        readonly Velbebex.Common.Types.Events.IEventPublisher _events = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.Common.Types.Events.IEventPublisher>();

        readonly Velbebex.ViewModels.MainWindow.MainWindowViewModel _viewModel;

        /// <summary>
        /// Stays false until the end of the constructor, so frame changes made while the window is
        /// still being built do not write to the view model's Maximized.
        /// </summary>
        readonly bool _windowBoundsProcessingEnabled;

        public MainWindow2(MainWindowViewModel viewModel, CoreGraphics.CGRect contentRect, AppKit.NSWindowStyle aStyle, AppKit.NSBackingStore bufferingType, bool deferCreation) : base(contentRect, aStyle, bufferingType, deferCreation)
        {
            this._viewModel = viewModel;

            MinSize = new CoreGraphics.CGSize(ConstantTable.GetDouble(5), ConstantTable.GetDouble(6));

            // Must run before the layout below, because the toolbar's top constraint reads
            // _titleField's frame height, and before any Title access, since Title reads and
            // writes _titleField.
            SetupTitle();

            BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.BackgroundDarkGray);

            var viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

            // Registers this window as the locator's main view before the child views are created.
            viewLocator.MainView = this;

            BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.BackgroundDarkGray);

            // A fresh content view the size of the window frame; with FullSizeContentView set in
            // SetupTitle it also reaches under the title bar.
            ContentView = new AppKit.NSView(Frame);

            var toolbarTrayNSView = viewLocator.CreateView<ToolbarTrayViewModel>(_viewModel.ToolbarTray) as AppKit.NSView;

            ContentView.AddSubview(toolbarTrayNSView);

            _disposables.Add(toolbarTrayNSView);

            var propertiesSheetNSView = viewLocator.CreateView<PropertiesSheetViewModel>(_viewModel.PropertiesSheet) as AppKit.NSView;

            ContentView.AddSubview(propertiesSheetNSView);

            _disposables.Add(propertiesSheetNSView);

            var optionsPanelNSView = viewLocator.CreateView<OptionsPanelViewModel>(_viewModel.OptionsPanel) as AppKit.NSView;

            ContentView.AddSubview(optionsPanelNSView);

            _disposables.Add(optionsPanelNSView);

            var dockedPanelNSView = viewLocator.CreateView<DockedPanelViewModel>(_viewModel.DockedPanelViewModel) as AppKit.NSView;

            ContentView.AddSubview(dockedPanelNSView);

            _disposables.Add(dockedPanelNSView);

            // Created by the runtime type of the grid view model rather than a generic argument,
            // so the locator chooses the view from whatever concrete type the view model has.
            var viewportGridNSView = viewLocator.CreateView(_viewModel.UtilityViewportGridViewModel.GetType(), _viewModel.UtilityViewportGridViewModel) as AppKit.NSView;

            ContentView.AddSubview(viewportGridNSView);

            _disposables.Add(viewportGridNSView);

            // Full-window overlay, hidden at first; it is added after the other panels so it sits
            // above them in subview order.
            _lightBox = new AppKit.NSView
            {
                WantsLayer = true,
                Hidden = true
            };

            // Black with an alpha taken from ConstantTable, so the panels under it show through
            // dimmed.
            _lightBox.Layer.BackgroundColor = new CoreGraphics.CGColor(0, 0, 0, (nfloat)ConstantTable.GetSingle(0));

            _disposables.Add(_lightBox);

            ContentView.AddSubview(_lightBox);

            foreach (var view in ContentView.Subviews)
            {
                // Turns off autoresizing-mask constraints for every subview, the lightbox
                // included, so only the constraints added below position them.
                view.TranslatesAutoresizingMaskIntoConstraints = false;
            }

            // Pushes the toolbar tray down by the title field's height plus a ConstantTable value,
            // since the content view extends under the title bar; the full-screen handlers later
            // change this constant.
            _titleFieldLayoutAttribute = AppKit.NSLayoutConstraint.Create(toolbarTrayNSView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Top, 1, _titleField.Frame.Height + (nfloat)ConstantTable.GetDouble(7));

            // Layout: toolbar tray at the top across the width; properties sheet at the left below
            // it; options panel to its right; viewport grid right of the options panel below the
            // toolbar; docked panel under the grid; lightbox pinned to all four edges. The content
            // view also gets a minimum height that includes the toolbar's current frame height.
            ContentView.AddConstraints(new[]
            {
                _titleFieldLayoutAttribute,
                AppKit.NSLayoutConstraint.Create(toolbarTrayNSView, AppKit.NSLayoutAttribute.Height, AppKit.NSLayoutRelation.Equal, 1f, ConstantTable.GetInt32(55)),
                AppKit.NSLayoutConstraint.Create(ContentView, AppKit.NSLayoutAttribute.Height, AppKit.NSLayoutRelation.GreaterThanOrEqual, 1f, ConstantTable.GetInt32(74) + toolbarTrayNSView.Frame.Height + (nfloat)ConstantTable.GetDouble(8)),
                AppKit.NSLayoutConstraint.Create(toolbarTrayNSView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Left, 1f, 9),
                AppKit.NSLayoutConstraint.Create(toolbarTrayNSView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Right, 1f, ConstantTable.GetInt32(75)),
                AppKit.NSLayoutConstraint.Create(viewportGridNSView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, toolbarTrayNSView, AppKit.NSLayoutAttribute.Bottom, 1f, (nfloat)ConstantTable.GetDouble(7)),
                AppKit.NSLayoutConstraint.Create(viewportGridNSView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Right, 1f, (nfloat)ConstantTable.GetDouble(9)),
                AppKit.NSLayoutConstraint.Create(viewportGridNSView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, optionsPanelNSView, AppKit.NSLayoutAttribute.Right, 1f, 5),
                AppKit.NSLayoutConstraint.Create(_lightBox, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Top, 1f, 0),
                AppKit.NSLayoutConstraint.Create(_lightBox, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Right, 1f, 0),
                AppKit.NSLayoutConstraint.Create(_lightBox, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Bottom, 1f, 0),
                AppKit.NSLayoutConstraint.Create(_lightBox, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Left, 1f, 0),
                AppKit.NSLayoutConstraint.Create(propertiesSheetNSView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, toolbarTrayNSView, AppKit.NSLayoutAttribute.Bottom, 1f, (nfloat)ConstantTable.GetDouble(10)),
                AppKit.NSLayoutConstraint.Create(propertiesSheetNSView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Left, 1f, 9),
                AppKit.NSLayoutConstraint.Create(propertiesSheetNSView, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Bottom, 1f, ConstantTable.GetInt32(76)),
                AppKit.NSLayoutConstraint.Create(optionsPanelNSView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, toolbarTrayNSView, AppKit.NSLayoutAttribute.Bottom, 1f, (nfloat)ConstantTable.GetDouble(7)),
                AppKit.NSLayoutConstraint.Create(optionsPanelNSView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, propertiesSheetNSView, AppKit.NSLayoutAttribute.Right, 1f, ConstantTable.GetInt32(75)),
                AppKit.NSLayoutConstraint.Create(optionsPanelNSView, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Bottom, 1f, ConstantTable.GetInt32(76)),
                AppKit.NSLayoutConstraint.Create(dockedPanelNSView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, viewportGridNSView, AppKit.NSLayoutAttribute.Bottom, 1f, (nfloat)ConstantTable.GetDouble(11)),
                AppKit.NSLayoutConstraint.Create(dockedPanelNSView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, optionsPanelNSView, AppKit.NSLayoutAttribute.Right, 1f, (nfloat)ConstantTable.GetDouble(11)),
                AppKit.NSLayoutConstraint.Create(dockedPanelNSView, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Bottom, 1f, 1),
                AppKit.NSLayoutConstraint.Create(dockedPanelNSView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, ContentView, AppKit.NSLayoutAttribute.Right, 1f, 1),
            });

            _disposables.Add(Theme.ThemeChanged
                .Subscribe(OnThemeChange));

            WillEnterFullScreen += OnWillEnterFullScreen;

            WillExitFullScreen += OnWillExitFullScreen;

            // Restores the saved zoom state; a null Maximized counts as not zoomed. It runs before
            // _windowBoundsProcessingEnabled is set, so any SetFrame it causes leaves the view
            // model's value alone.
            IsZoomed = _viewModel.Maximized ?? false;

            _windowBoundsProcessingEnabled = true;

            // Lightbox events are observed on the main scheduler, because they toggle the Hidden
            // state of a view.
            _disposables.Add(_events
                .GetEvent<LightboxOpeningEvent>()
                .ObserveOn(_synchronizer.MainScheduler)
                .Subscribe(OnLightboxOpening));

            _disposables.Add(_events
                .GetEvent<LightboxClosingEvent>()
                .ObserveOn(_synchronizer.MainScheduler)
                .Subscribe(OnLightboxClosing));

            // Every close request made through the window's close check goes through
            // WindowCanClose.
            WindowShouldClose = WindowCanClose;
        }

        /// <summary>
        /// Returns true to close at once, unless the DataWillBeLostWarningEnabled feature is on
        /// (false when not configured); then it refuses this close and shows a confirmation whose
        /// confirm action closes the window later.
        /// </summary>
        private bool WindowCanClose(Foundation.NSObject arg)
        {
            var doClose = true;

            if (Velbebex.Common.Types.Oem.AppFeatures.FeatureSupported("DataWillBeLostWarningEnabled", false))
            {
                doClose = false;

                RequestCloseConfirmation(CloseOnMainThread);
            }

            return doClose;
        }

        /// <summary>
        /// Passes null as the last callback and DoNotDisplayAgainOption.Disabled, so only the
        /// confirming choice does anything.
        /// </summary>
        private void RequestCloseConfirmation(Action confirmCloseAction)
        {
            _messageService.ShowConfirmation(
                "DiscardingData",
                "CommonTerms.DiscardUserDataConfirmation",
                Velbebex.Interfaces.UI.UIMessages.DoNotDisplayAgainOption.Disabled,
                confirmCloseAction,
                null);
        }

        /// <summary>
        /// Marshals Close onto the main thread; NSWindow.Close does not ask WindowShouldClose
        /// again, so a confirmed close does not reopen the dialog.
        /// </summary>
        private void CloseOnMainThread()
        {
            _synchronizer.InvokeOnMainThread(Close);
        }

        /// <summary>
        /// Setting true shows the overlay; MouseUp stops raising MouseUpNotified while it is
        /// visible.
        /// </summary>
        internal bool LightboxVisible
        {
            get => !_lightBox.Hidden;

            set => _lightBox.Hidden = !value;
        }

        /// <summary>
        /// Replaces the system title with a centred, non-editable themed text field placed as a top
        /// titlebar accessory, and hides the standard title. Title is bound to the localised
        /// application-name-with-file-name text, which tracks _viewModel.FileNameTitle. The vibrant
        /// appearance is then picked from the current theme.
        /// </summary>
        private void SetupTitle()
        {
            // Font size -1 asks AppKit for the default title bar font size.
            _titleField = new ThemedTextField2
            {
                Enabled = true,

                Editable = false,

                Bezeled = false,

                Bordered = false,

                DrawsBackground = false,

                Alignment = AppKit.NSTextAlignment.Center,

                TranslatesAutoresizingMaskIntoConstraints = false,

                Font = AppKit.NSFont.TitleBarFontOfSize(-1),

                TextTheme = ThemeArgs.TitleBarText
            };

            var titleFieldAccessory = new AppKit.NSTitlebarAccessoryViewController
            {
                LayoutAttribute = AppKit.NSLayoutAttribute.Top,

                View = _titleField
            };

            StyleMask |= AppKit.NSWindowStyle.FullSizeContentView;

            TitleVisibility = AppKit.NSWindowTitleVisibility.Hidden;

            AddTitlebarAccessoryViewController(titleFieldAccessory);

            _disposables.Add(CocoaLocalisationExtensions.Localize(
                this,
                () => Title,
                "CommonTerms.ApplicationNameWithFileName",
                _viewModel,
                () => _viewModel.FileNameTitle));

            Appearance = Theme.CurrentTheme == ThemeSetting.Dark ?
                AppKit.NSAppearance.GetAppearance(AppKit.NSAppearance.NameVibrantDark) :
                AppKit.NSAppearance.GetAppearance(AppKit.NSAppearance.NameVibrantLight);
        }

        /// <summary>
        /// In full screen the title bar is not shown, so the field is hidden and the toolbar offset
        /// drops to just the ConstantTable value, with no title height added.
        /// </summary>
        private void OnWillEnterFullScreen(object sender, EventArgs args)
        {
            _titleField.Hidden = true;

            _titleFieldLayoutAttribute.Constant = (nfloat)ConstantTable.GetDouble(7);
        }

        /// <summary>
        /// Puts back the same offset the constructor used: title field height plus the
        /// ConstantTable value.
        /// </summary>
        private void OnWillExitFullScreen(object sender, EventArgs args)
        {
            _titleField.Hidden = false;

            _titleFieldLayoutAttribute.Constant = _titleField.Frame.Height + (nfloat)ConstantTable.GetDouble(7);
        }

        /// <summary>
        /// ThemeChanged may fire off the main thread, so the work runs through the synchronizer.
        /// Every titlebar accessory is taken off by always removing index 0 until none remain, the
        /// background and vibrant appearance are updated, and the accessories are then added back
        /// in their original order under the new appearance.
        /// </summary>
        void OnThemeChange(Theme _)
        {
            VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName).InvokeOnMainThread(() =>
            {
                var accessorys = new System.Collections.Generic.List<AppKit.NSTitlebarAccessoryViewController>();

                while (TitlebarAccessoryViewControllers.Length != 0)
                {
                    accessorys.Add(TitlebarAccessoryViewControllers[0]);

                    RemoveTitlebarAccessoryViewControllerAtIndex(0);
                }

                BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.BackgroundDarkGray);

                Appearance = Theme.CurrentTheme == ThemeSetting.Dark ?
                AppKit.NSAppearance.GetAppearance(AppKit.NSAppearance.NameVibrantDark) :
                AppKit.NSAppearance.GetAppearance(AppKit.NSAppearance.NameVibrantLight);

                foreach (var accessory in accessorys)
                {
                    AddTitlebarAccessoryViewController(accessory);
                }
            });
        }

        private void OnLightboxOpening(LightboxOpeningEvent obj)
        {
            LightboxVisible = true;
        }

        private void OnLightboxClosing(LightboxClosingEvent obj)
        {
            LightboxVisible = false;
        }

        /// <summary>
        /// After the base call toggles zoom, IsZoomed holds the new state, which is then copied to
        /// the view model.
        /// </summary>
        public override void PerformZoom(Foundation.NSObject sender)
        {
            base.PerformZoom(sender);
            _viewModel.Maximized = IsZoomed;
        }

        /// <summary>
        /// Every frame change after construction records the zoom state, so a resize that leaves
        /// the zoomed state sets Maximized to false.
        /// </summary>
        public override void SetFrame(CoreGraphics.CGRect frameRect, bool display)
        {
            base.SetFrame(frameRect, display);

            if (_windowBoundsProcessingEnabled)
            {
                _viewModel.Maximized = IsZoomed;
            }
        }

        /// <summary>
        /// Redirected to the custom title field, so the localisation binding set up in SetupTitle
        /// updates the visible text.
        /// </summary>
        public override string Title
        {
            get => _titleField.StringValue;

            set => _titleField.StringValue = value;
        }

        /// <summary>
        /// Empty override: key-down events are not passed to the base implementation, and key
        /// handling happens on key-up.
        /// </summary>
        public override void KeyDown(AppKit.NSEvent theEvent)
        {
        }

        /// <summary>
        /// Turns the released key and its modifiers into a key combination, which the keyboard
        /// service handles as a sequence.
        /// </summary>
        public override void KeyUp(AppKit.NSEvent theEvent)
        {
            var key = KeyExtractor.GetKeyCombination(theEvent);

            _keyboardService.HandleKeySequence(key);
        }

        public event Action<AppKit.NSEvent> MouseUpNotified;

        /// <summary>
        /// The base handler runs first; subscribers are told only when the lightbox is hidden, so
        /// clicks on the dimmed overlay are not forwarded.
        /// </summary>
        public override void MouseUp(AppKit.NSEvent theEvent)
        {
            base.MouseUp(theEvent);

            if (_lightBox.Hidden)
            {
                MouseUpNotified?.Invoke(theEvent);
            }
        }

        /// <summary>
        /// On explicit disposal, unhooks the full-screen handlers and releases everything collected
        /// in _disposables before the base NSWindow cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                WillEnterFullScreen -= OnWillEnterFullScreen;

                WillExitFullScreen -= OnWillExitFullScreen;

                _disposables?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
