/*
 * Builds AppKit views for the notes and data-source toggle viewmodels, drives them by typing,
 * clicking and commands, and checks viewmodel state or view visibility. xUnit runs the constructor
 * before every test. It fills in the shared services and registers a locator that maps these
 * viewmodels to their views.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using AppKit;
using SerialDecodingViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Notes;
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    /// <summary>
    /// Shares the Host collection with the USB tests so xUnit never runs them in parallel against
    /// the same static container.
    /// </summary>
    [Collection("Host")]
    public class ViewportsTests
    {
        public ViewportsTests()
        {
            ViewServices.RegisterMissing();
            var container = VelbebexIoC.Default;
            // The views of this area, as Bootstrapper.RegisterViewModels maps them.
            var locator = new ViewLocator();
            locator.Register<NotesViewModel, NoteEditorView>();
            locator.Register<NotesMemberBodyViewModel, NotesMemberBodyView>();
            locator.Register<DataSourceToggleItemViewModel, DataSourceToggleItemView>();
            // Unlike the services above, the locator is registered on every construction without
            // an IsRegistered check.
            container.Register<IViewLocator>().Factory(type => locator);
        }

        [Fact]
        public void TypingInTheNotesMemberSetsTheNotes()
        {
            var notes = new NotesViewModel();
            var body = new NotesMemberBodyView(new NotesMemberBodyViewModel(notes));

            // Single also asserts that the body holds exactly one text view.
            var text = Tree(body).OfType<NSTextView>().Single();
            text.HostType("probe on B");

            Assert.Equal("probe on B", notes.Notes);
        }

        [Fact]
        public void ClickingASerialDecoderInTheToggleHidesItFromTheViewport()
        {
            var toggle = new SerialDecodingToggleViewModel(new[] { "UART", "CAN" });
            var view = new SerialDecodingToggleView(toggle);

            // Each toggle item view contributes its first button, and Single requires exactly one
            // of those to be titled CAN.
            var can = Tree(view).OfType<DataSourceToggleItemView>().Select(v => Tree(v).OfType<NSButton>().First()).Single(b => b.Title == "CAN");
            // A mouse down followed by a mouse up, both with a null event, makes up the click.
            can.MouseDown(null);
            can.MouseUp(null);

            // Items keep the order given to the constructor, so index 1 is CAN and index 0 is
            // UART, which the click left enabled.
            Assert.False(toggle.ChannelToggleItems[1].Enabled);
            Assert.True(toggle.ChannelToggleItems[0].Enabled);
        }

        [Fact]
        public void ClosingAMemberHidesItsBodyAndCannotCloseAgainUntilItIsChosen()
        {
            var header = new NotesMemberHeaderViewModel("Notes", new NotesMemberBodyViewModel(new NotesViewModel()));
            var body = new NotesMemberBodyView((NotesMemberBodyViewModel)header.Body);

            header.CloseCommand.Execute(null);

            Assert.True(body.Hidden);
            Assert.False(header.CloseCommand.CanExecute(null));
            header.SelectCommand.Execute(null);
            Assert.True(header.IsVisible && !body.Hidden);
            Assert.True(header.CloseCommand.CanExecute(null));
        }

        [Fact]
        public void AMemberIsTornOnceAndDockedOnlyWhenTorn()
        {
            var header = new NotesMemberHeaderViewModel("Notes", new NotesMemberBodyViewModel(new NotesViewModel()));
            // Docking is refused until the member has been torn.
            Assert.False(header.DockCommand.CanExecute(null));

            header.TearCommand.Execute(null);

            Assert.False(header.TearCommand.CanExecute(null));
            Assert.True(header.DockCommand.CanExecute(null));
        }

        [Fact]
        public void ARatioRequestThatIsNotPositiveIsRefused()
        {
            var notes = new NotesViewModel();
            notes.RatioChangeRequest.Execute(0.0);
            // The 0.0 request was refused, so the ratio is still 1.0, its value on a new instance;
            // 1.5 is then accepted.
            Assert.Equal(1.0, notes.RequestedRatio);
            notes.RatioChangeRequest.Execute(1.5);
            Assert.Equal(1.5, notes.RequestedRatio);
        }
    }
}
