/*
 * Tests shared Mac interface pieces one at a time, mostly by building a view, pressing or dragging
 * it in code and checking frames, colours and view model values. Popup tests go through
 * RegisterPopups, which puts a locator with its own main window and the given popup service into
 * the shared container and takes both out on dispose. ShownPopups keeps the last popup window so
 * Press can work its keypad buttons by title. The small private types at the end give the tests
 * minimal view models, a popup anchor, settings and a placement service that exposes the position
 * calculation.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using AppKit;
using CoreGraphics;
using SerialDecodingViews;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Common.Types.Events;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.PopupService;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Notes;
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    [Collection("Host")]
    public class InfraTests
    {
        public InfraTests()
        {
            ViewServices.RegisterMissing();
        }

        [Fact]
        public void ValueConvertersWriteEngineeringNumbersWithPrefix()
        {
            // 0.00153 is written with one decimal and the milli prefix, 1.5 m; ToString with F1
            // builds the expected text so the decimal mark follows the current culture.
            var text = ValueConverters.FormatEngineeringNumber(new object[] { new EngineeringNumber(0.00153, EngineeringUnit.Empty) });
            var range = ValueConverters.FormatEngineeringRange(new object[] { new Range<EngineeringNumber>(new EngineeringNumber(2, EngineeringUnit.Bytes), new EngineeringNumber(2048, EngineeringUnit.Bytes)) });

            Assert.Equal(1.5.ToString("F1") + " m", text);
            // 2048 B stays as written, with no prefix.
            Assert.Equal("2 B - 2048 B", range);
            // Anything that is not an EngineeringNumber yields the CommonTerms.Empty key.
            Assert.Equal("CommonTerms.Empty", ValueConverters.FormatEngineeringNumber(new object[] { "not a number" }));
        }

        [Fact]
        public void TruncatingATitleCutsItOnlyUntilItFitsOnOneLine()
        {
            var font = NSFont.SystemFontOfSize(13);

            // The font is passed by ref so the call can hand back another one; here 13 points
            // comes back as 12 and the last word is cut with no ellipsis added.
            var text = "aaaa bbbb cccc".TruncateWithEllipsis(ref font, 60, 15, 12, true);

            Assert.Equal("aaaa bbbb", text);
            Assert.Equal(12, (double)font.PointSize);
        }

        [Fact]
        public void ThemedButtonTogglesOnPressAndClicksOnRelease()
        {
            var button = new ThemedButton3 { Title = "Run" };
            var clicks = 0;
            button.Clicked += (sender, e) => clicks++;

            // State is On only while pressed; the release turns it Off and raises Clicked once.
            button.MouseDown(null);
            Assert.Equal(NSCellStateValue.On, button.State);
            button.MouseUp(null);
            Assert.Equal(NSCellStateValue.Off, button.State);
            Assert.Equal(1, clicks);

            // Once disabled the button neither counts a raised click nor answers a hit test.
            button.Enabled = false;
            button.RaiseClicked();
            Assert.Null(button.HitTest(default));
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void ThemedButtonTakesItsColoursAgainWhenTheThemeChanges()
        {
            var button = new ThemedButton3 { BackgroundTheme = ThemeArgs.ButtonBackground };
            var before = button.Layer.BackgroundColor;
            var theme = Theme.CurrentTheme;
            try
            {
                // Switches to whichever theme is not current, so the test works from either
                // starting theme.
                Theme.CurrentTheme = theme == ThemeSetting.Dark ? ThemeSetting.Light : ThemeSetting.Dark;

                // The layer must get a new colour object, matching the button background of the
                // new theme.
                Assert.NotSame(before, button.Layer.BackgroundColor);
                Assert.Equal(ThemeArgs.ButtonBackground.ToCGColor(), button.Layer.BackgroundColor);
            }
            finally
            {
                // CurrentTheme is shared, so it is put back even when an assertion fails.
                Theme.CurrentTheme = theme;
            }
        }

        [Fact]
        public void DataTableShowsAViewPerItemAndFollowsTheCollection()
        {
            var items = new ObservableCollection<string> { "a", "b", "c" };
            var table = new DataTableView<string>(items, item => new NSTextField { StringValue = item }, false) { TargetColumnCount = 2 };

            // One subview per item whatever TargetColumnCount says; an added item appears at the
            // end, in collection order.
            Assert.Equal(3, table.Subviews.Length);
            items.Add("d");
            Assert.Equal(new[] { "a", "b", "c", "d" }, Array.ConvertAll(table.Subviews, view => ((NSTextField)view).StringValue));
        }

        [Fact]
        public void PopupIsPlacedAgainstItsAnchorOrTheNextPlacementThatFits()
        {
            var anchor = new Anchor { Left = 100, Top = 200, Right = 300, Bottom = 240 };
            var settings = new Settings
            {
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(anchor, 0) { ParentRelation = PopupRelation.Bottom, ChildRelation = PopupRelation.Top, Offset = 4 },
                    new PopupPosition(anchor, 0) { ParentRelation = PopupRelation.TopLeft, ChildRelation = PopupRelation.TopLeft },
                }
            };
            // Exposes the protected ComputeNewPopupPosition; its other members are never called
            // here.
            var service = new Placement();

            // First placement: the anchor's centre is (100 + 300) / 2 = 200, so a 100-wide popup
            // starts at 200 - 50 = 150, and its top is the anchor's bottom 240 plus the offset 4,
            // giving 244.
            Assert.Equal(new Point(150, 244), service.Place(settings, 100, 50));
            // Centred under the anchor, a 500-wide popup would start left of the screen.
            Assert.Equal(new Point(100, 200), service.Place(settings, 500, 50));
            // With the fallback removed no placement fits the 500-wide popup, so Place throws
            // PositionNotResolvable.
            settings.Positions.RemoveAt(1);
            Assert.Throws<PositionNotResolvable>(() => service.Place(settings, 500, 50));
        }

        /// <summary>
        /// Registers a view locator over a window of its own, and the popup service, until disposed.
        /// </summary>
        private static IDisposable RegisterPopups(IPopupService service, out ViewLocator viewLocator)
        {
            var container = VelbebexIoC.Default;
            // The locator is copied to a local because a lambda cannot capture an out parameter.
            var locator = viewLocator = new ViewLocator { MainView = new NSWindow() };
            container.Register<IViewLocator>().Factory(type => locator);
            container.Register<IPopupService>().Factory(type => service);
            // Disposing removes the popup service, then the locator.
            return System.Reactive.Disposables.Disposable.Create(() =>
            {
                container.UnRegister<IPopupService>();
                container.UnRegister<IViewLocator>();
            });
        }

        /// <summary>
        /// First, unlike Single, takes the earliest match in tree order and allows others.
        /// </summary>
        private static ThemedButton3 FirstButton(NSView view, Func<ThemedButton3, bool> match) => Tree(view).OfType<ThemedButton3>().First(match);

        [Fact]
        public void PopupServiceShowsAPopupUnderItsAnchorAndPopsItDown()
        {
            var service = new PopupServiceImpl();
            using (RegisterPopups(service, out var viewLocator))
            {
                var anchorView = new NSView(new CGRect(100, 500, 200, 40));
                ((NSWindow)viewLocator.MainView).ContentView.AddSubview(anchorView);
                var settings = new MacPopupSettings { HasTitleBar = false, CanPopOut = false };
                settings.Positions.Add(new PopupPosition(new PopupParentAnchor(anchorView), 0) { ParentRelation = PopupRelation.Bottom, ChildRelation = PopupRelation.Top });
                var body = new NSView(new CGRect(0, 0, 60, 30));

                var popup = (PopupWindow)service.ShowPopupWindow(body, settings);

                Assert.True(popup.IsVisible);
                // The body is placed as the first subview of the popup's own body view.
                Assert.Same(body, ((NSView)popup.Body).Subviews[0]);
                // The anchor spans 100..300 across and ends 580 down the 1080-high screen;
                // constraints are not solved here, so the popup measures nothing and its top-left
                // sits at the middle of that edge.
                Assert.Equal(new CGPoint(200, 1080 - 580), popup.Frame.Location);
                // Popping down must hide and close the window and detach the body from it.
                service.PopDown(popup);
                Assert.False(popup.IsVisible);
                Assert.True(popup.IsClosed);
                Assert.Null(body.Superview);
            }
        }

        [Fact]
        public void RangeInputCommitsATypedValueWithinItsRangeAndRejectsOneBeyond()
        {
            var service = new ShownPopups();
            using (RegisterPopups(service, out var viewLocator))
            {
                var vm = new LevelViewModel();
                var input = new RangeInputView<LevelViewModel>(vm, v => v.Level, v => v.Range, 3);
                ((NSWindow)viewLocator.MainView).ContentView.AddSubview(input);
                // service.Last is read straight after Refresh, so the keypad popup is expected to
                // be open by then.
                input.Refresh();
                var popup = service.Last;

                // Keys 4 then 2 commit 42, inside the range, with no validation error.
                Press(popup, "4", "2");
                Assert.Equal(42, vm.Level.Value);
                Assert.Empty(vm.GetErrors(nameof(vm.Level)));

                // Level keeps 42 and gains one error; since 0 alone lies inside 0 to 100, the key
                // must extend the entry beyond the range.
                Press(popup, "0");
                Assert.Equal(42, vm.Level.Value);
                Assert.Single(vm.GetErrors(nameof(vm.Level)));
            }
        }

        [Fact]
        public void EachOpeningOfTheKeypadStartsANewEntryThatItsPrefixKeysScale()
        {
            var service = new ShownPopups();
            using (RegisterPopups(service, out var viewLocator))
            {
                var main = new Velbebex.ViewModels.MainWindow.MainWindowViewModel();
                // Opens the options panel of the first channel so its DSP tab's low pass filter
                // can be switched on and shown.
                main.PropertiesSheet.ChannelList[0].ChannelGroupViewModel.ShowPanel.Execute(null);
                var lowPass = ((Velbebex.ViewModels.OptionsPanel.ChannelOptionsPanelViewModel)main.OptionsPanel.CurrentOption).DspTabViewModel.LowPassFilterOptionViewModel;
                lowPass.On.Execute(null);
                var view = new ChannelLowPassFilterView(lowPass);
                ((NSWindow)viewLocator.MainView).ContentView.AddSubview(view);
                // The range input's single NSButton shows the value; a mouse down on it opens the
                // keypad.
                var value = Descendants<RangeInputView<Velbebex.ViewModels.ChannelOptions.ChannelLowPassFilterOptionViewModel>>(view).Single().Subviews.OfType<NSButton>().Single();

                value.MouseDown(null);
                // 250 then k is typed, and the popup is closed without further keys.
                Press(service.Last, "2", "5", "0", "k");
                service.Last.PerformClose(null);
                value.MouseDown(null);
                // Reopened, 5 and M must give 5e6 alone: the new entry does not build on the 250k
                // typed before.
                Press(service.Last, "5", "M");

                Assert.Equal(5e6, lowPass.Threshold.Value);
            }
        }

        [Fact]
        public void TheVehicleYearUpToNextYearIsTypedInThousands()
        {
            var service = new ShownPopups();
            using (RegisterPopups(service, out var viewLocator))
            {
                var year = new Velbebex.ViewModels.VehicleDetails.Properties.VehicleDetailsYearViewModel();
                year.Year = new EngineeringNumber(1998, EngineeringUnit.Empty);
                var view = new VehicleDetailsYearView(year);
                ((NSWindow)viewLocator.MainView).ContentView.AddSubview(view);

                Descendants<RangeInputView<Velbebex.ViewModels.VehicleDetails.Properties.VehicleDetailsYearViewModel>>(view).Single().Subviews.OfType<NSButton>().Single().MouseDown(null);
                // The maximum divided by 1000 is written out and each character pressed as a key;
                // the year must then equal the maximum, so the entry is taken in thousands.
                Press(service.Last, (year.Range.Max.Value / 1000).ToString().Select(c => c.ToString()).ToArray());

                Assert.Equal(year.Range.Max.Value, year.Year.Value);
            }
        }

        [Fact]
        public void PopupContainerStaysWithinItsSuperviewAndItsCloseButtonConcealsIt()
        {
            var canvas = new LayerBackedView { Frame = new CGRect(0, 0, 400, 300) };
            var popup = new PopupContainer { IsActive = true, ContentWidth = 200, ContentHeight = 100 };
            var concealed = 0;
            popup.Concealed += () => concealed++;
            canvas.AddSubview(popup);

            // Placed partly off the left and past the top of the 400 by 300 canvas; RefreshFrame
            // pulls it back.
            popup.SetFrameOrigin(new CGPoint(-50, 250));
            // x goes from -50 to -5, one handle of overhang; the top would reach 250 + 126 = 376,
            // so it is capped at 300 + 5 = 305, giving y = 305 - 126 = 179.
            popup.RefreshFrame();
            // 200 by 100 inside 5-point handles under a 16-point title bar: 210 by 126, which
            // may overhang each edge by a handle.
            Assert.Equal(new CGRect(-5, 179, 210, 126), popup.Frame);

            var close = FirstButton(popup, button => button.IconName == "IconsImages.close_alpha_16x16");
            close.MouseDown(null);
            close.MouseUp(null);
            // Closing hides the container and raises Concealed once.
            Assert.True(popup.Hidden);
            Assert.Equal(1, concealed);
        }

        [Fact]
        public void PopupContainerDraggedByItsTitleBarMovesByTheDistanceDragged()
        {
            var canvas = new LayerBackedView { Frame = new CGRect(0, 0, 400, 300) };
            var popup = new PopupContainer { IsActive = true, ContentWidth = 200, ContentHeight = 100 };
            canvas.AddSubview(popup);
            popup.SetFrameOrigin(new CGPoint(100, 50));
            // The first PopupContent in the tree serves as the title bar for dragging.
            var titleBar = Tree(popup).OfType<PopupContent>().First();

            // The pointer moves by 10, 10 and then 5, 0, a total of 15, 10, so the origin goes
            // from 100, 50 to 115, 60.
            titleBar.MouseDown(new NSEvent(NSEventType.LeftMouseDown, new CGPoint(150, 160), null, 1));
            titleBar.MouseDragged(new NSEvent(NSEventType.LeftMouseDragged, new CGPoint(160, 170), null, 1));
            titleBar.MouseDragged(new NSEvent(NSEventType.LeftMouseDragged, new CGPoint(165, 170), null, 1));

            Assert.Equal(new CGPoint(115, 60), popup.Frame.Location);
        }

        /// <summary>
        /// Each title is pressed down then up on the first visible ThemedButton3 with it; hidden
        /// buttons with the same title are skipped.
        /// </summary>
        private static void Press(NSWindow window, params string[] titles)
        {
            foreach (var title in titles)
            {
                var button = FirstButton(window.ContentView, b => b.Title == title && !b.Hidden);
                button.MouseDown(null);
                button.MouseUp(null);
            }
        }

        [Fact]
        public void DockPanelDocksAHeaderDroppedOnAGlyphAndNotOneDroppedBetweenGlyphs()
        {
            var container = VelbebexIoC.Default;
            var locator = new ViewLocator();
            locator.Register<NotesViewModel, NoteEditorView>();
            locator.Register<NotesMemberBodyViewModel, NotesMemberBodyView>();
            container.Register<IViewLocator>().Factory(type => locator);
            // Each registration is added only when absent, except the two request registers, which
            // are registered every run.
            if (!container.IsRegistered<IEventPublisher>())
                container.Register<IEventPublisher>().Factory(type => new EventPublisher());
            if (!container.IsRegistered<UpDownIconProvider>())
                container.Register<UpDownIconProvider>();
            container.Register<ViewportRequestRegister>();
            container.Register<AxisLayoutRequestRegister>();
            try
            {
                // A notes header over a body view model, the item dragged onto the panel.
                var header = new NotesMemberHeaderView(new NotesMemberHeaderViewModel("a", new NotesMemberBodyViewModel(new NotesViewModel())));
                var window = new NSWindow { Frame = new CGRect(100, 100, 400, 400) };
                var panel = new DockPanelView { Frame = new CGRect(50, 50, 300, 300) };
                window.ContentView.AddSubview(panel);
                var docked = new List<DockPosition>();
                panel.DockChanged += args => docked.Add(args.Position);

                // The panel's centre is at 300, 300 on the screen; the left glyph 34 points left.
                panel.TrackHeaderDrag(new Point(266, 300), header, window);
                // Reports the position last tracked: the drag at 266, 300 sits on the left glyph,
                // so Left is recorded.
                panel.RaiseDockChanged(header);
                // 266, 266 lies 34 points below that glyph, between glyphs, so the second report
                // adds nothing.
                panel.TrackHeaderDrag(new Point(266, 266), header, window);
                panel.RaiseDockChanged(header);

                Assert.Equal(new[] { DockPosition.Left }, docked);
            }
            finally
            {
                // Only the locator is removed; the other registrations stay in the container.
                container.UnRegister<IViewLocator>();
            }
        }

        [Fact]
        public void ColourPickerSetsTheSwatchChosenInItsPopupAndClosesIt()
        {
            var service = new ShownPopups();
            using (RegisterPopups(service, out var viewLocator))
            {
                var vm = new ColourViewModel();
                var picker = new ColorPickerView<ColourViewModel>(vm, v => v.Colour);
                ((NSWindow)viewLocator.MainView).ContentView.AddSubview(picker);

                // The picker's first button opens the swatch popup.
                var open = FirstButton(picker, button => true);
                open.MouseDown(null);
                open.MouseUp(null);
                var popup = (PopupWindow)service.Last;
                var swatches = Tree(popup.ContentView).OfType<ThemedLabelView>().ToList();
                // The sixth swatch, index 5, is pressed through its button.
                var red = FirstButton(swatches[5], button => true);
                red.MouseDown(null);
                red.MouseUp(null);

                // The view model must take the colour at the same index of the picker's Colors,
                // and the popup must be hidden.
                Assert.Equal(picker.Colors[5], vm.Colour);
                Assert.False(popup.IsVisible);
            }
        }

        [Fact]
        public void ColourPickerShowsTheViewModelsColourBeforeAnyChange()
        {
            using (RegisterPopups(new ShownPopups(), out _))
            {
                var vm = new ColourViewModel();
                var picker = new ColorPickerView<ColourViewModel>(vm, v => v.Colour);

                // Before any change the button background already shows Gray, the view model's
                // starting colour, converted to a CGColor.
                Assert.Equal(vm.Colour.ToCGColorFromColor(), FirstButton(picker, button => true).Layer.BackgroundColor);
            }
        }

        /// <summary>
        /// A minimal view model for the picker, with one Colour property starting at Gray and set
        /// through SetProperty.
        /// </summary>
        private sealed class ColourViewModel : ViewModelBase
        {
            private Color _colour = Color.Gray;

            public Color Colour
            {
                get => _colour;
                set => SetProperty(ref _colour, value);
            }
        }

        private sealed class ShownPopups : PopupServiceImpl
        {
            public NSWindow Last { get; private set; }

            /// <summary>
            /// Records the window the base service shows; the cast throws if it is not an NSWindow.
            /// </summary>
            public override IPopupWindow ShowPopupWindow(object body, IPopupSettings settings) => (IPopupWindow)(Last = (NSWindow)base.ShowPopupWindow(body, settings));
        }

        /// <summary>
        /// Level starts at 1 V with a range of 0 to 100 V, the bounds the range input test types
        /// against.
        /// </summary>
        private sealed class LevelViewModel : ViewModelBase
        {
            private EngineeringNumber _level = new EngineeringNumber(1, EngineeringUnit.Volts);

            public EngineeringNumber Level
            {
                get => _level;
                set => SetProperty(ref _level, value);
            }

            public Range<EngineeringNumber> Range { get; } = new Range<EngineeringNumber>(new EngineeringNumber(0, EngineeringUnit.Volts), new EngineeringNumber(100, EngineeringUnit.Volts));
        }

        /// <summary>
        /// A bare popup parent: just the four edges the placement test gives.
        /// </summary>
        private sealed class Anchor : IPopupParent
        {
            public int Left { get; set; }
            public int Top { get; set; }
            public int Right { get; set; }
            public int Bottom { get; set; }
        }

        /// <summary>
        /// A concrete settings type for the placement test; it adds nothing to PopupSettingsBase.
        /// </summary>
        private sealed class Settings : PopupSettingsBase
        {
        }

        private sealed class Placement : PopupServiceBase
        {
            public Point Place(IPopupSettings settings, int width, int height) => ComputeNewPopupPosition(settings, new Size(width, height));

            /// <summary>
            /// Only the position calculation is tested; showing and popping down throw
            /// NotSupportedException.
            /// </summary>
            public override void ShowPopup(ViewModelBase vm, IPopupSettings settings, PopupRelation popupRelation = PopupRelation.None) => throw new NotSupportedException();

            public override IPopupWindow ShowPopupWindow(object body, IPopupSettings settings) => throw new NotSupportedException();

            public override void PopDown(IPopupWindow popup) => throw new NotSupportedException();

            /// <summary>
            /// Carries the popup width and height into ComputeNewPopupPosition.
            /// </summary>
            private sealed class Size : IPopupSize
            {
                public Size(int width, int height)
                {
                    Width = width;
                    Height = height;
                }

                public int Width { get; }
                public int Height { get; }
            }
        }
    }
}
