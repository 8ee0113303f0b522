/*
 * Tests that drive the main window and its view models as a user would: pressing tools, executing
 * commands and sending mouse events to AppKit views, then checking the results. They cover
 * viewport grid layout and splitters, connect-detect channel statuses, waveform library sign-in,
 * instrument selection and vehicle details. The constructor runs before each test and fills the
 * shared IoC container and a view locator that maps each view model type to its view, so views
 * built in a test can resolve their child views. The PressTool, Click, ConnectDetect and
 * ToggleCapture helpers reach the toolbar and options panel, and the statically imported Tree
 * flattens a view hierarchy so a test can search it by type. Putting the class in the "Host" xUnit
 * collection means these tests do not run in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using AppKit;
using SerialDecodingViews;
using Velbebex.Common.Types.ConnectDetect;
using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.EventPublishers;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.ViewModels.Notes;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Viewports;
using Velbebex.Common.Types.Collections;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.ViewModels.Viewports.GraphMember;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    [Collection("Host")]
    public class ViewportGridTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this setup runs before every test. The
        /// container is the shared VelbebexIoC.Default, so the publisher is registered only when
        /// none is there yet, and an existing registration is left in place.
        /// </summary>
        public ViewportGridTests()
        {
            ViewServices.RegisterMissing();
            var container = VelbebexIoC.Default;
            if (!container.IsRegistered<IEventPublisher>())
                container.Register<IEventPublisher>().Factory(type => new EventPublisher());
            container.Register<ViewportRequestRegister>();
            container.Register<AxisLayoutRequestRegister>();
            // Each view model type here is paired with the view type built for it. The locator is
            // registered at the end through a factory that returns this same instance, so every
            // resolve of IViewLocator sees all of these pairs.
            var locator = new ViewLocator();
            locator.Register<NotesViewModel, NoteEditorView>();
            locator.Register<NotesMemberBodyViewModel, NotesMemberBodyView>();
            locator.Register<NotesMemberHeaderViewModel, NotesMemberHeaderView>();
            locator.Register<UtilityViewportGridViewModel, UtilityViewportGridView>();
            locator.Register<ViewportGridViewModel, ViewportGridView2>();
            locator.Register<ViewportViewModel, DockingView>();
            locator.Register<MainViewportGridViewModel, ViewportGridView>();
            locator.Register<MainViewportGridHeaderViewModel, MainViewportGridHeaderView>();
            locator.Register<MainViewportGridMemberBodyViewModel, MainViewportGridMemberBodyView>();
            locator.Register<GraphMemberHeaderViewModel, GraphMemberHeaderView>();
            locator.Register<GraphMemberBodyViewModel, GraphMemberBodyView>();
            // The graph canvas keeps the first options panel it finds for the whole process, so
            // a plain view stands in for it here.
            locator.Register<GraphViewModel, GraphStandInView>();
            locator.Register<Velbebex.ViewModels.VehicleDetails.Properties.VehicleDetailsYearViewModel, VehicleDetailsYearView>();
            locator.Register<Velbebex.ViewModels.VehicleDetails.Properties.VehicleDetailsCapacityLitresViewModel, CapacityLitresBinding>();
            locator.Register<Velbebex.ViewModels.VehicleDetails.Properties.VehicleDetailsCapacityCubicInchesViewModel, CapacityCubicInchesBinding>();
            locator.Register<RecentVehicleAutoCompleteListBoxViewModel, RecentVehicleAutoCompleteListBox>();
            locator.Register<ConfigurationAutoCompleteListBoxViewModel, ConfigurationAutoCompleteListBox>();
            locator.Register<CylindersAutoCompleteListBoxViewModel, CylindersAutoCompleteListBox>();
            locator.Register<EcuMakeAutoCompleteListBoxViewModel, EcuMakeAutoCompleteListBox>();
            locator.Register<MakesAutoCompleteListBoxViewModel, MakesAutoCompleteListBox>();
            locator.Register<ModelsAutoCompleteListBoxViewModel, ModelsAutoCompleteListBox>();
            locator.Register<TestConditionsAutoCompleteListBoxViewModel, TestConditionsAutoCompleteListBox>();
            locator.Register<ChannelLabelInformationViewModel, ChannelLabelInformationView>();
            locator.Register<Velbebex.ViewModels.ConnectDetect.ConnectDetectChannelIndicatorViewModel, ChannelIndicatorView>();
            container.Register<IViewLocator>().Factory(type => locator);
        }

        /// <summary>
        /// The constructor accepts the GraphViewModel, as the other views built in these tests
        /// accept theirs, and then ignores it. This means no graph content is created.
        /// </summary>
        private class GraphStandInView : NSView
        {
            public GraphStandInView(GraphViewModel graph)
            {
            }
        }

        /// <summary>
        /// Sends a press and then a release, both with a null event. The tests rely on this pair to
        /// fire the button's action.
        /// </summary>
        private static void Click(NSButton button)
        {
            button.MouseDown(null);
            button.MouseUp(null);
        }

        /// <summary>
        /// First opens the More Tools panel through the toolbar's ShowPanel, which must make that
        /// panel current for the cast below to succeed. It then presses the item whose tool name
        /// matches; Single throws if no item, or more than one, has that name, so a misspelt tool
        /// fails the test.
        /// </summary>
        private static void PressTool(MainWindowViewModel main, string name)
        {
            main.ToolbarTray.Toolbars.OfType<MoreToolsToolbarViewModel>().Single().ShowPanel.Execute(null);
            ((MoreToolsOptionsPanelViewModel)main.OptionsPanel.CurrentOption).Items.Single(i => i.Tool.Name == name).PressButton.Execute(null);
        }

        [Fact]
        public void TheScopeButtonOfTheViewportsOptionsAddsAScopeViewBesideTheFirst()
        {
            var main = new MainWindowViewModel();
            PressTool(main, "Viewports");
            var panel = Assert.IsType<ViewportsOptionsPanelViewModel>(main.OptionsPanel.CurrentOption);

            // The button is found by comparing its Title with the "Viewports.AddScope" string.
            Click(Tree(new AddViewsPanel(panel.AddViewportViewModel)).OfType<NSButton>().First(b => b.Title == "Viewports.AddScope"));

            var grid = main.UtilityViewportGridViewModel.MainViewportGrid;
            // After the click there are two viewports at X 0 and 1, with one horizontal splitter
            // at 0.5 that shares the width equally between them.
            Assert.Equal(new[] { 0, 1 }, grid.Viewports.Select(v => v.Location.X));
            Assert.Single(grid.HorizontalSplitters);
            Assert.Equal(0.5, grid.HorizontalSplitters[0].AxisRatioValue);
        }

        [Fact]
        public void ManageListsAViewUnderItsNewNameUntilItIsClosedAndItsCellGoes()
        {
            var main = new MainWindowViewModel();
            PressTool(main, "Viewports");
            var panel = Assert.IsType<ViewportsOptionsPanelViewModel>(main.OptionsPanel.CurrentOption);
            var grid = main.UtilityViewportGridViewModel.MainViewportGrid;

            panel.AddViewportViewModel.AddGraph.Execute(null);
            // The new name goes to the view added just before, so the list shows "1" and then
            // "Engine".
            panel.ViewportNameViewModel.Name = "Engine";
            Assert.Equal(new[] { "1", "Engine" }, panel.ManageGraphViewModel.ViewportMembers.Select(m => m.Name));
            var engine = grid.Viewports[1].MemberHeaders.Single();
            // Closing the only member header of the second viewport removes that viewport as well,
            // and the manage list drops the name.
            engine.CloseCommand.Execute(null);

            Assert.Equal("1", Assert.Single(grid.Viewports).MemberHeaders.Single().Name);
            Assert.Equal(new[] { "1" }, panel.ManageGraphViewModel.ViewportMembers.Select(m => m.Name));
        }

        [Fact]
        public void TheNotesToolShowsNotesBelowTheScopesAndItsCloseButtonRemovesThem()
        {
            var main = new MainWindowViewModel();
            PressTool(main, "Notes");
            var grid = main.UtilityViewportGridViewModel.ViewportGrid;
            var notes = Assert.IsType<NotesMemberHeaderViewModel>(grid.Viewports[1].MemberHeaders.Single());
            // Y of 1 places the notes viewport in the row below the scopes at index 0.
            Assert.Equal(1, grid.Viewports[1].Location.Y);

            var header = new NotesMemberHeaderView(notes);
            // The first visible button in the header's tree is expected to be the close button.
            Click(Tree(header).OfType<NSButton>().First(b => !b.Hidden));

            Assert.Single(grid.Viewports);
            // Once the notes are gone, no vertical splitter is left, because only one viewport
            // remains.
            Assert.Empty(grid.VerticalSplitters);
        }

        [Fact]
        public void TheConnectDetectToolShowsATileLetteredForEachChannel()
        {
            var main = new MainWindowViewModel();
            PressTool(main, "ConnectDetect");
            var body = main.UtilityViewportGridViewModel.ViewportGrid.Viewports[1].MemberHeaders.Single().Body;

            // The body's content is cast to the connect-detect view model, and the view is built
            // straight from it.
            var view = new ConnectDetectView((Velbebex.ViewModels.ConnectDetect.ConnectDetectViewModel)body.MemberContent);

            // Each channel tile holds exactly one text field. Its text gives one letter per
            // channel, A to D for the four channels.
            Assert.Equal(new[] { "A", "B", "C", "D" }, Tree(view).OfType<ChannelIndicatorView>().Select(i => Tree(i).OfType<NSTextField>().Single().StringValue));
        }

        [Fact]
        public void ConnectDetectFindsNothingBeforeACaptureThenTheChannelsWithASignalConnected()
        {
            // MainWindowViewModel is disposable, and the using block releases it at the end of the
            // test.
            using (var main = new MainWindowViewModel())
            {
                var detect = ConnectDetect(main);
                // Before any capture has run, every channel reports Unknown.
                Assert.All(detect.ChannelStatuses, c => Assert.Equal(ChannelConnectDetectStatus.Unknown, c.Status));

                ToggleCapture(main);

                // After one toggle, the first two channels pass and the last two fail.
                Assert.Equal(new[] { ChannelConnectDetectStatus.Passed, ChannelConnectDetectStatus.Passed, ChannelConnectDetectStatus.Failed, ChannelConnectDetectStatus.Failed },
                    detect.ChannelStatuses.Select(c => c.Status));
            }
        }

        [Fact]
        public void AChannelSwitchedOffIsUnknownAndStaysSoWhenSwitchedOnUntilCapturedAgain()
        {
            using (var main = new MainWindowViewModel())
            {
                var detect = ConnectDetect(main);
                var channelB = main.PropertiesSheet.ChannelList[1].PanelViewModel.VerticalTabViewModel.EnabledViewModel;
                // Two toggles make a full capture cycle, which leaves the first two channels at
                // Passed before channel B is switched off.
                ToggleCapture(main);
                ToggleCapture(main);

                channelB.SetOff.Execute(null);
                // Switching B off resets only B's status to Unknown. A keeps Passed.
                Assert.Equal(ChannelConnectDetectStatus.Unknown, detect.ChannelStatuses[1].Status);
                Assert.Equal(ChannelConnectDetectStatus.Passed, detect.ChannelStatuses[0].Status);

                // A capture cycle taken while B is off gives B no result. Switching B back on
                // through SetManual therefore leaves it Unknown.
                ToggleCapture(main);
                ToggleCapture(main);
                channelB.SetManual.Execute(null);
                Assert.Equal(ChannelConnectDetectStatus.Unknown, detect.ChannelStatuses[1].Status);
            }
        }

        /// <summary>
        /// Presses the ConnectDetect tool and returns the view model shown in the utility grid's
        /// viewport at index 1. Index 0 holds the scopes grid, so the tool's view is expected in
        /// the second viewport.
        /// </summary>
        private static Velbebex.ViewModels.ConnectDetect.ConnectDetectViewModel ConnectDetect(MainWindowViewModel main)
        {
            PressTool(main, "ConnectDetect");
            return (Velbebex.ViewModels.ConnectDetect.ConnectDetectViewModel)main.UtilityViewportGridViewModel.ViewportGrid.Viewports[1].MemberHeaders.Single().Body.MemberContent;
        }

        /// <summary>
        /// Executes Toggle on the single capture and playback toolbar. The tests call it in pairs
        /// to start and then stop a capture.
        /// </summary>
        private static void ToggleCapture(MainWindowViewModel main)
        {
            main.ToolbarTray.Toolbars.OfType<Velbebex.ViewModels.Toolbars.CapturePlaybackToolbarViewModel>().Single().Toggle.Execute(null);
        }

        [Fact]
        public void ANotesMemberAskingForHalfItsHeightMovesTheSplitterDown()
        {
            var main = new MainWindowViewModel();
            PressTool(main, "Notes");
            var grid = main.UtilityViewportGridViewModel.ViewportGrid;
            var notes = (NotesViewModel)grid.Viewports[1].MemberHeaders[0].Body.MemberContent;

            // The notes member sits below the only vertical splitter. Asking for a ratio of 0.5
            // should leave that splitter at 0.75, which is compared to six decimal places because
            // the ratio is a computed double.
            notes.RatioChangeRequest.Execute(0.5);

            Assert.Equal(0.75, grid.VerticalSplitters[0].AxisRatioValue, 6);
        }

        [Fact]
        public void TheUtilityGridShowsTheScopesAndTheNotesBelowThemWithASplitterBetween()
        {
            var main = new MainWindowViewModel();
            var view = new UtilityViewportGridView(main.UtilityViewportGridViewModel);
            // The inner grid view is given an 800 by 600 size before the Notes tool is pressed, so
            // the layout made when the notes viewport arrives uses that size.
            view.Subviews[0].SetFrameSize(new CoreGraphics.CGSize(800, 600));

            PressTool(main, "Notes");

            var grid = (ViewportGridView2)view.Subviews[0];
            var docks = grid.Subviews.OfType<DockingView>().ToList();
            Assert.Equal(2, docks.Count);
            Assert.Single(Tree(docks[0]).OfType<ViewportGridView>());
            Assert.Single(Tree(docks[1]).OfType<NotesMemberHeaderView>());
            var splitter = Assert.Single(Tree(grid).OfType<GridSplitterHandleView>());
            // The notes dock has a smaller frame Y than the scopes dock. In AppKit's default
            // bottom-left origin, this places it below them.
            Assert.True(docks[1].Frame.Y < docks[0].Frame.Y);

            // Dragging the handle from y 300 down to 150 moves the split. The notes get the bottom
            // 150 points, and the scopes get 150 to 600, which is a height of 450.
            splitter.MouseDown(new NSEvent(NSEventType.LeftMouseDown, new CoreGraphics.CGPoint(400, 300), null, 1));
            splitter.MouseDragged(new NSEvent(NSEventType.LeftMouseDragged, new CoreGraphics.CGPoint(400, 150), null, 1));
            splitter.MouseUp(new NSEvent(NSEventType.LeftMouseUp, new CoreGraphics.CGPoint(400, 150), null, 1));
            Assert.Equal(new CoreGraphics.CGRect(0, 0, 800, 150), docks[1].Frame);
            Assert.Equal(new CoreGraphics.CGRect(0, 150, 800, 450), docks[0].Frame);

            // Clearing the splitter collection in the view model removes the handle view. The grid
            // view therefore follows changes to that collection.
            main.UtilityViewportGridViewModel.ViewportGrid.VerticalSplitters.Clear();
            Assert.Empty(Tree(grid).OfType<GridSplitterHandleView>());
        }

        [Fact]
        public void OneScopePerChannelGivesEachChannelAViewportInASquareGrid()
        {
            var main = new MainWindowViewModel();
            PressTool(main, "Viewports");
            var panel = (ViewportsOptionsPanelViewModel)main.OptionsPanel.CurrentOption;

            // The layout panel has a single button. Clicking it gives one viewport per channel,
            // with every channel's body visible.
            Click(Tree(new LayoutViewsView(panel.LayoutViewsViewModel)).OfType<NSButton>().Single());

            var grid = main.UtilityViewportGridViewModel.MainViewportGrid;
            Assert.Equal(4, grid.Viewports.Count);
            // Four channels give a 2 by 2 grid. Viewports are listed row by row: (0,0), (1,0),
            // then (0,1), (1,1).
            Assert.Equal(new[] { (0, 0), (1, 0), (0, 1), (1, 1) }, grid.Viewports.Select(v => (v.Location.X, v.Location.Y)));
            Assert.All(grid.Viewports, v => Assert.True(v.MemberHeaders.Single().Body.IsVisible));
        }

        [Fact]
        public void AMemberDockedBesideAViewportGetsItsOwnAndItsEmptyViewportGoes()
        {
            var grid = new ViewportGridViewModel(false);
            var first = grid.AddViewport(new NotesMemberHeaderViewModel("a", new NotesMemberBodyViewModel(new NotesViewModel())));
            var moved = new NotesMemberHeaderViewModel("b", new NotesMemberBodyViewModel(new NotesViewModel()));
            var second = grid.AddViewport(moved);

            // Docking "b" as a tab in the first viewport empties the second viewport, which is
            // removed. "b" becomes the selected member by type, and "a" is deselected.
            first.DockCommand.Execute(new DockingRequest(moved.MemberId, DockPosition.Tabbed));
            Assert.Equal(new[] { first }, grid.Viewports);
            Assert.False(first.MemberHeaders[0].IsByTypeSelected);
            Assert.True(moved.IsByTypeSelected);

            // Docking "b" to the left gives it its own viewport at X 0 and pushes the first
            // viewport to X 1.
            first.DockCommand.Execute(new DockingRequest(moved.MemberId, DockPosition.Left));
            Assert.Equal(moved, grid.Viewports[0].MemberHeaders.Single());
            Assert.Equal(1, first.Location.X);
        }

        [Fact]
        public void ASplitterIsKeptBetweenItsNeighboursAndADraggedOneStaysOnRearranging()
        {
            var grid = new ViewportGridViewModel(false);
            // Nine viewports are added, which gives the grid several horizontal splitters to test
            // against each other.
            for (var i = 0; i < 9; i++)
                grid.AddViewport(new NotesMemberHeaderViewModel(i.ToString(), new NotesMemberBodyViewModel(new NotesViewModel())));
            var splitters = grid.HorizontalSplitters;

            // The first splitter is set to 0.2 and marked as set by the user. Arrange must then
            // keep it at 0.2 rather than recompute it.
            splitters[0].AxisRatioValue = 0.2;
            splitters[0].UserSetRatioManually.Execute(null);
            grid.Arrange();

            Assert.Equal(0.2, splitters[0].AxisRatioValue);
            // Neighbouring splitters bound each other. The second splitter's lower limit equals
            // the first one's ratio, and the first splitter's upper limit equals the second one's
            // ratio.
            Assert.Equal(0.2, splitters[1].LowerValue);
            Assert.Equal(splitters[1].AxisRatioValue, splitters[0].UpperValue);
        }

        [Fact]
        public void AViewNameIsRefusedWhenBlankOrTakenByAnotherView()
        {
            var main = new MainWindowViewModel();
            var grid = main.UtilityViewportGridViewModel.MainViewportGrid;
            // AddGraph creates a second view. Its name, "2", is therefore taken when the first
            // view is renamed below.
            grid.AddGraph();
            var name = new Velbebex.ViewModels.Viewports.ViewsOptionsPanel.ViewNameViewModel(grid);
            var first = grid.Viewports[0].MemberHeaders[0];
            // Selecting the first member makes it the view whose name the name view model checks
            // and changes.
            first.SelectCommand.Execute(null);

            // "2" is refused because another view uses it, and " " is refused as blank. "Engine"
            // is accepted and applied straight to the first member.
            name.Name = "2";
            Assert.False(name.IsValidViewportName);
            name.Name = " ";
            Assert.False(name.IsValidViewportName);
            name.Name = "Engine";
            Assert.True(name.IsValidViewportName);
            Assert.Equal("Engine", first.Name);
        }
    
        [Fact]
        public void SigningInToTheWaveformLibraryShowsTheSignedInPageAndSigningOutTheSignedOut()
        {
            var main = new MainWindowViewModel();
            PressTool(main, "WaveformLibrary");
            var library = Assert.IsType<Velbebex.ViewModels.WaveformLibrary.AuthenticationControlViewModel>(main.OptionsPanel.CurrentOption);
            var signedOut = new LoggedOutAuthView(library.LoggedOut);
            var fields = Tree(signedOut).OfType<NSTextField>().Where(f => f.Editable).ToList();

            // The password goes into the single secure field, and the user name goes into the
            // first editable field that is not secure.
            fields.OfType<NSSecureTextField>().Single().HostType("pw");
            fields.First(f => !(f is NSSecureTextField)).HostType("ann");
            // Pressing the single link field moves the library to page 1, with the typed user name
            // carried into the signed-in view model.
            Tree(signedOut).OfType<ThemedLinkField>().Single().MouseDown(null);

            Assert.Equal(1, library.SelectedIndex);
            Assert.Equal("ann", library.LoggedIn.Username);
            // The signed-in page has exactly one button. Clicking it returns the library to page
            // 0.
            Click(Tree(new LoggedInAuthView(library.LoggedIn)).OfType<NSButton>().Single());
            Assert.Equal(0, library.SelectedIndex);
        }

        [Fact]
        public void AWrongPasswordDoesNotSignIn()
        {
            // The user "ann" is registered with "pw" and then signed out, so that the login below
            // with another password can be checked on its own.
            var library = new Velbebex.ViewModels.WaveformLibrary.AuthenticationControlViewModel(new Velbebex.GarraRio.WaveformLibrary.StandInWaveformLibrary());
            library.LoggedOut.Username = "ann";
            library.LoggedOut.Password = "pw";
            library.LoggedOut.RegisterCommand.Execute(null);
            library.LoggedIn.LogoutCommand.Execute(null);

            library.LoggedOut.Password = "other";
            library.LoggedOut.LoginCommand.Execute(null);

            // A failed login keeps the signed-out page at index 0. WaitingOnResult is false, so
            // the attempt has finished rather than being left pending.
            Assert.Equal(0, library.SelectedIndex);
            Assert.False(library.WaitingOnResult);
        }

        [Fact]
        public void PressingAnInstrumentButtonMakesItTheOneSelected()
        {
            var main = new MainWindowViewModel();
            PressTool(main, "Instruments");
            var panel = Assert.IsType<InstrumentsOptionsPanelViewModel>(main.OptionsPanel.CurrentOption);

            // Clicking the button for the second instrument selects it and deselects the first.
            // Exactly two instruments are expected.
            Click(new InstrumentButton(panel.Instruments[1]));

            Assert.Equal(new[] { false, true }, panel.Instruments.Select(i => i.IsSelected));
        }
    
        [Fact]
        public void SteppingTheLitresUpShowsTheSameCapacityInCubicInches()
        {
            var details = new VehicleDetailsPropertiesViewModel(new SynchronizedCollection<ChannelLabelInformationViewModel>(), true, null);
            // The stepper's right button steps the litres value up.
            var up = Tree(new CapacityLitresBinding(details.LitresViewModel)).OfType<StepperView>().Single().RightButton;

            up.MouseDown(null);
            up.MouseUp(null);

            // One step gives 0.1 litres, which is 100 cubic centimetres. At about 61.02 cubic
            // inches per litre this comes to about 6.1 cubic inches, shown as 6.
            Assert.Equal(0.1, details.LitresViewModel.Litres.Value, 6);
            Assert.Equal(6, details.CubicInchesViewModel.CubicInches.Value);
        }

        [Fact]
        public void TheYearIsWrittenAsAPlainNumber()
        {
            var view = new VehicleDetailsYearView(new Velbebex.ViewModels.VehicleDetails.Properties.VehicleDetailsYearViewModel());

            // Some text field must show one more than the current year, written as the digits that
            // int.ToString gives, with no group separator.
            Assert.Contains(Tree(view).OfType<NSTextField>(), f => f.StringValue == (DateTime.Now.Year + 1).ToString());
        }

        [Fact]
        public void ARecentVehicleChosenFillsItsDetailsInAgain()
        {
            var details = new VehicleDetailsPropertiesViewModel(new SynchronizedCollection<ChannelLabelInformationViewModel>(), true, null);
            details.VehicleId = "AB12";
            // Typing "Make1" as the filter and running the add command adds it to the makes list
            // and selects it.
            details.MakesListVm.FilterString = "Make1";
            details.MakesListVm.AddListItemCommand.Execute(null);
            // OK on a details dialog that wraps these properties stores the vehicle in the recent
            // list.
            new VehicleDetailsViewModel(details).OK.Execute(null);

            // ClearSelection empties the fields, so the values checked after picking the recent
            // item must come back from that item.
            details.ClearSelection.Execute(null);
            Assert.Null(details.VehicleId);
            details.RecentVehicleListBoxVm.SelectedItem = details.RecentVehicleListBoxVm.ItemSource.Single();

            Assert.Equal("AB12", details.VehicleId);
            Assert.Equal("Make1", details.MakesListVm.Selected);
        }

        [Fact]
        public void TheVehicleDetailsToolOpensTheWindowWhoseOkKeepsTheVehicle()
        {
            var main = new MainWindowViewModel();
            VehicleDetailsViewModel shown = null;
            // The subscription is active only while the tool is pressed and captures the dialog
            // view model that the lightbox opens. The using block disposes it afterwards.
            using (VelbebexIoC.Default.Resolve<IEventPublisher>().GetEvent<LightboxOpeningEvent>().Subscribe(e => shown = e.DialogViewModel as VehicleDetailsViewModel))
                PressTool(main, "VehicleDetails");
            var window = new VehicleDetailsWindow(shown);
            shown.VehicleDetailsPropertiesVm.VehicleId = "AB12";

            // The OK button is found by comparing its title with the "CommonTerms.OK" string.
            Click(Tree(window.ContentView).OfType<NSButton>().First(b => b.Title == "CommonTerms.OK"));

            // The kept vehicle becomes the single recent item, and the properties hold one entry
            // for each of the four channels.
            Assert.Single(shown.VehicleDetailsPropertiesVm.RecentVehicleListBoxVm.ItemSource);
            Assert.Equal(4, shown.VehicleDetailsPropertiesVm.ChannelsCollection.Count);
        }
}
}
