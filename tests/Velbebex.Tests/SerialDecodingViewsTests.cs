/*
 * Builds the AppKit serial decoding views over the editor and table view models a
 * MainWindowViewModel creates, and checks each view by driving it with synthetic clicks. Views are
 * found through ViewTree.Descendants. The asserts check the editor's decoder, the table's rows and
 * columns, or the view model a view is bound to. The constructor registers a synchronizer, a
 * localizer, icon providers, a popup service and this instance's view locator in
 * VelbebexIoC.Default. It then opens an editor, and tests that need a table finish it through
 * AddedTable. Dispose removes the locator and popup service and disposes the main window view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reactive.Concurrency;
using AppKit;
using SerialDecodingViews;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.PopupService;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.SerialDecoding.Table.Controls;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields;
using Velbebex.ViewModels.SerialDecoding.Wizard;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;
using Velbebex.ViewModels.SerialDecoding.Wizard.Decoders;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;
using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    /// <summary>
    /// The serial decoding views over the view models the program creates, located as
    /// Bootstrapper.RegisterViewModels maps them.
    /// </summary>
    [Collection("Host")]
    public class SerialDecodingViewsTests : IDisposable
    {
        /// <summary>
        /// Made anew for each test, so each test starts with an empty decoder list and a fresh
        /// editor.
        /// </summary>
        private readonly MainWindowViewModel main = new MainWindowViewModel();
        private readonly SerialDecoderEditor editor;
        private readonly ViewLocator locator = new ViewLocator();

        public SerialDecodingViewsTests()
        {
            var container = VelbebexIoC.Default;
            // Both schedulers are immediate, so work a view hands to the synchronizer runs inline.
            // The assertions can then follow a click directly, with no waiting. No error handler
            // is given.
            container.Register<ISynchronizer>().Factory(type => new Synchronizer(ImmediateScheduler.Instance, ImmediateScheduler.Instance, null));
            container.Register<Localizer>().Factory(type => new Localizer());
            container.Register<ThemedCGImageIconProvider>();
            container.Register<UpDownIconProvider>();
            container.Register<ContextHelpIconProvider>();
            // The factory hands out this instance's locator, so the mappings tests add later, such
            // as the long enum and lookup item views, are seen by views built after them.
            container.Register<IViewLocator>().Factory(type => locator);
            container.Register<IPopupService>().Factory(type => new PopupServiceImpl());
            locator.Register<SerialDecoderChoiceViewModel, SerialDecoderChoiceView>();
            locator.Register<SerialDecodingDataSourceItemViewModel, ChoiceItemView>();
            locator.Register<SerialDecodingFieldItemViewModel, FieldItemCell>();
            editor = main.SerialDecoders.AddDecoder();
        }

        public void Dispose()
        {
            VelbebexIoC.Default.UnRegister<IViewLocator>();
            VelbebexIoC.Default.UnRegister<IPopupService>();
            main.Dispose();
        }

        private static void Click(NSControl button)
        {
            // A mouse down followed by a mouse up, with no event object, stands in for a click on
            // the control.
            button.MouseDown(null);
            button.MouseUp(null);
        }

        /// <summary>
        /// Opens the button's list and picks a row, as a click on the row would.
        /// </summary>
        private static void Choose(AutoCompleteButton button, int row)
        {
            Click(button);
            // The popover is read from a private field by reflection. After a row is picked, the
            // test expects the popover to have closed.
            var popover = (NSPopover)typeof(AutoCompleteButton).GetField("_autocomplite", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(button);
            Descendants<DataTableView<AutoCompleteListBoxListItem>>(popover.ContentViewController.View).Single().SelectRow(row, false);
            Assert.False(popover.Shown);
        }

        [Fact]
        public void ADecoderAddedShowsItsTableBelowTheScopesUntilItIsDeleted()
        {
            editor.Configuration.DataSources[0].Channels[0].Select.Execute(null);
            main.SerialDecoders.Finish();
            var grid = main.UtilityViewportGridViewModel.ViewportGrid;
            // The new table appears as the one member header of the second viewport. After the
            // delete only one viewport is left.
            var member = Assert.IsType<SerialDecodingTableMemberHeaderViewModel>(grid.Viewports[1].MemberHeaders.Single());
            Assert.Same(main.SerialDecoders.Tables.Single(), member.Body.MemberContent);

            main.SerialDecoders.Delete(main.PropertiesSheet.SerialDecoderList.Single());
            Assert.Single(grid.Viewports);
        }

        [Fact]
        public void DecodersViewChoosesTheProtocol()
        {
            var view = new SerialDecodingDecodersView(editor.Decoders);
            var choices = Descendants<SerialDecoderChoiceView>(view).ToList();

            // There are two protocol choices. Clicking the second one picks SPI and highlights
            // only its icon.
            Click(choices[1]);

            Assert.Equal(2, choices.Count);
            Assert.Equal("SPI", editor.Decoder.Protocol.Name);
            Assert.True(choices[1].IconHighlighted);
            Assert.False(choices[0].IconHighlighted);
        }

        [Fact]
        public void DataSourceViewChoosesTheChannel()
        {
            var view = new AnalogSerialDataSourceView(editor.Configuration.DataSources[0]);
            var channels = Descendants<ChoiceItemView>(view).ToList();

            // The third of the four channel items is C, and choosing it makes the configuration
            // valid.
            Click(Descendants<ThemedButton3>(channels[2]).Single());

            Assert.Equal(4, channels.Count);
            Assert.Equal("C", editor.Decoder.Sources[0]);
            Assert.True(editor.Configuration.IsValid);
        }

        [Fact]
        public void BoolOptionViewSetsTheOption()
        {
            var option = editor.Configuration.AdvancedOptions.OfType<BoolAdvancedOptionViewModel>().Single();
            var view = new BoolAdvancedOptionView(option);

            // The last of the view's buttons sets the option to false.
            Click(Descendants<ThemedButton2>(view).Last());

            Assert.True(option.IsFalse);
        }

        [Fact]
        public void ContentsViewChoosesTheTableBuffers()
        {
            var table = AddedTable();
            var view = new SerialDecodingTableContentsView(table.ContentsViewModel, false);

            // The first button chooses all buffers, which gives 16 rows instead of 8.
            Click(Descendants<ThemedButton2>(view).First());

            Assert.True(table.ContentsViewModel.ShowAllBuffers);
            Assert.Equal(16, table.Rows.Length);
        }

        [Fact]
        public void FieldsAndFontSizeViewsChangeTheTable()
        {
            var table = AddedTable();
            var field = new FieldItemCell(table.SerialDecodingFieldsViewModel.Fields[0]);
            var fontSize = new FontSizeButtonsView(table.TableFontSizeViewModel);

            Click(field);
            // Clicking the first field's cell switches off column 0, the Packet column. The last
            // font button steps the size down to Size20.
            Click(Descendants<ThemedButton3>(fontSize).Last());

            Assert.False(table.Columns[0].Enabled);
            Assert.Equal("Packet", field.Title);
            Assert.Equal(AvailableFontOptions.Size20, table.TableFontSize);
        }

        [Fact]
        public void PacketFormatViewChoosesTheTableFormat()
        {
            var view = new TableDisplayFormat(editor.Display.TableDisplayFormatViewModel);

            // The second button picks Binary, in the order Hex, Binary, Decimal, Ascii that the
            // editor tests expect.
            Click(Descendants<ThemedButton2>(view).ElementAt(1));

            Assert.Equal(Velbebex.GarraRio.SerialDecoding.ByteDisplayType.Binary, editor.Decoder.TableFormat);
        }

        [Fact]
        public void DecoderGroupViewOpensTheEditorAndDeletes()
        {
            AddedTable();
            var group = main.PropertiesSheet.SerialDecoderList.Single();
            var view = new SerialDecoderGroupView(group);

            // The transparent button reopens the editor on this group's decoder. The delete
            // button's right half then removes the group, while its label still reads "UART".
            Click(Descendants<NSButton>(view).First(b => b.Transparent));
            Assert.Same(group.Decoder, main.SerialDecoders.Editor.Decoder);
            Click(Descendants<DeleteButton>(view).Single().RightButton);

            Assert.Equal("UART", Descendants<EllipsizedLabel>(view).Single().StringValue);
            Assert.Empty(main.PropertiesSheet.SerialDecoderList);
        }

        [Fact]
        public void BaudRateViewStepsToTheNextPreset()
        {
            var option = editor.Configuration.AdvancedOptions.OfType<BaudRateAdvancedOptionViewModel>().Single();
            var view = new BaudRateAdvancedOptionView(option);

            // The right scroll button moves the baud rate to the next preset, 19200.
            Click(Descendants<ScrollButtons>(view).Single().RightButton);

            Assert.Equal(19200, option.CurrentValue.Value);
        }

        [Fact]
        public void IntegerViewStepsByOne()
        {
            var option = editor.Configuration.AdvancedOptions.OfType<IntegerAdvancedOptionViewModel>().Single();
            var view = new IntegerOptionView(option);

            // The left scroll button steps the integer option down by one, from 8 to 7.
            Click(Descendants<ScrollButtons>(view).Single().LeftButton);

            Assert.Equal(7, option.CurrentValue.Value);
        }

        [Fact]
        public void FloatViewStepsByTheOptionsStep()
        {
            var option = editor.Configuration.AdvancedOptions.OfType<FloatAdvancedOptionViewModel>().Single();
            var view = new FloatAdvancedOptionView(option);

            Click(Descendants<ScrollButtons>(view).Single().RightButton);

            Assert.Equal(1.5, option.CurrentValue.Value);
        }

        [Fact]
        public void TimeRulersViewSwitchesDecodingBetweenTheRulers()
        {
            var view = new SerialDecodingTimeRulersView(editor.Display.TimeRulers);

            Click(Descendants<ThemedButton2>(view).First());

            Assert.True(editor.Decoder.BetweenTimeRulers);
            Assert.True(editor.Display.TimeRulers.IsOn);
        }

        [Fact]
        public void SearchViewStepsThroughTheRowsHoldingTheTypedText()
        {
            var search = AddedTable().TableSearchViewModel;
            var view = new SerialDecodingSearchView(search);
            var down = Descendants<ThemedButton3>(view).Last();

            // Column 4 is the Data column, as the button title shows. Two steps down are expected
            // to land on row 4.
            search.TableSearchColumnVm.Choose(4);
            Descendants<ThemedTextField2>(view).Single(f => f.Editable).HostType("0x61");
            Click(down);
            Click(down);

            Assert.Equal("Data", Descendants<AutoCompleteButton>(view).Single().Title);
            Assert.Equal(4, search.Position);
        }

        [Fact]
        public void LongEnumViewChoosesFromItsList()
        {
            var option = editor.Configuration.AdvancedOptions.OfType<LongEnumAdvancedOptionViewModel>().Single();
            // Registered before the option view is built, so the view can locate its auto-complete
            // button.
            locator.Register<LongEnumAutoCompleteListBoxViewModel, LongEnumAutoCompleteView>();
            var button = Descendants<LongEnumAutoCompleteView>(new LongEnumOptionView(option)).Single();

            Choose(button, 1);

            Assert.Equal("MSB first", button.Title);
            Assert.Equal(1, editor.Decoder.Options.Single(o => o.Name == "Bit order").Value);
        }

        [Fact]
        public void FilterSelectorsChooseTheColumnAndOperator()
        {
            var table = AddedTable();
            var add = table.FilterAddViewModel;

            Choose(new FilterColumnSelector(add.ColumnSetupViewModel), 0);
            // The list's row index is the operator's enum value. Column 0 is Packet, so Packet
            // greater than 6 keeps packets 7 and 8.
            Choose(new FilterOperatorSelector(add.OperatorSetupViewModel), (int)SerialDecodingTableFilterOperator.Greater);
            add.QuerySetupViewModel.Query = "6";
            add.Add.Execute(null);

            Assert.Equal(new[] { "7", "8" }, table.Rows.Select(r => r.Cells[0]));
        }

        [Fact]
        public void LookupViewCreatesATemplateFromItsPopover()
        {
            var path = System.IO.Path.GetTempFileName();
            VelbebexIoC.Default.Register<IDialogService>().Factory(type => new SerialDecodingTableTests.ChoosingDialogs(path));
            locator.Register<SerialDecodingLookupItemViewModel, LookupItemView>();
            var view = new PopoverLookupView(AddedTable().SerialDecodingLookupViewModel);
            var popover = (NSPopover)typeof(PopoverLookupView).GetField("_popover", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);

            Click(view);
            Click(Descendants<ThemedButton3>(popover.ContentViewController.View).Last());

            // The popover stays shown after its last button runs, and the template it created has
            // 6 lines, as in the table tests.
            Assert.True(popover.Shown);
            Assert.Equal(6, System.IO.File.ReadAllLines(path).Length);
            VelbebexIoC.Default.UnRegister<IDialogService>();
            System.IO.File.Delete(path);
        }

        private SerialDecodingTableViewModel AddedTable()
        {
            // These are the same steps as the table tests' AddDecoder, but on this instance's
            // editor, so views built earlier in a test stay bound to the same main window.
            editor.Configuration.DataSources[0].Channels[0].Select.Execute(null);
            main.SerialDecoders.Finish();
            return main.SerialDecoders.Tables.Single();
        }
    }
}
