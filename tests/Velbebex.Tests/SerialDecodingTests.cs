/*
 * Drives the serial decoder editor through the main window view model, as a user would. A user
 * opens the More Tools panel, presses its SerialDecoding tool, picks a protocol, channel, options
 * and name, and then finishes or cancels. Each test starts from a new MainWindowViewModel, and the
 * main window's SerialDecoders object holds the current editor between those steps. The assertions
 * check what reaches the properties sheet, the engine's decoder list and the decoder the editor
 * builds.
 */
using System.Linq;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.SerialDecoding;
using Velbebex.ViewModels.SerialDecoding.Wizard;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;
using Xunit;

namespace Velbebex.Tests
{
    [Collection("Host")]
    public class SerialDecodingTests
    {
        /// <summary>
        /// Opening the panel must come first, because the tool buttons belong to the More Tools
        /// panel that ShowPanel makes current.
        /// </summary>
        private static (MainWindowViewModel Main, SerialDecoderEditor Editor) PressSerialDecoding()
        {
            var main = new MainWindowViewModel();
            main.ToolbarTray.Toolbars.OfType<MoreToolsToolbarViewModel>().Single().ShowPanel.Execute(null);
            var moreTools = Assert.IsType<MoreToolsOptionsPanelViewModel>(main.OptionsPanel.CurrentOption);
            moreTools.Items.Single(i => i.Tool.Name == "SerialDecoding").PressButton.Execute(null);
            return (main, main.SerialDecoders.Editor);
        }

        /// <summary>
        /// With no name given this picks channel "A" of the first data source; Single throws if the
        /// channel isn't offered.
        /// </summary>
        private static void ChooseChannel(SerialDecoderEditor editor, string channel = "A")
        {
            editor.Configuration.DataSources[0].Channels.Single(c => c.Name == channel).Select.Execute(null);
        }

        [Fact]
        public void AddingADecoderListsItInThePropertiesSheet()
        {
            var (main, editor) = PressSerialDecoding();
            editor.Decoders.SerialDecoders.Single(d => d.Name == "SPI").SelectCommand.Execute(null);
            ChooseChannel(editor, "B");
            editor.Display.SerialDecodingNameOptionViewModel.Name = "Bus";

            // Finish returns true when the decoder is added. The editor is then cleared, which the
            // last assertion checks with Assert.Null.
            Assert.True(main.SerialDecoders.Finish());

            var group = Assert.Single(main.PropertiesSheet.SerialDecoderList);
            Assert.Equal("Bus", group.VirtualChannelName);
            Assert.Equal("B", group.Decoder.Sources[0]);
            Assert.Null(main.SerialDecoders.Editor);
        }

        [Fact]
        public void TheGuidedFlowAddsTheDecoderAtFinish()
        {
            var (main, editor) = PressSerialDecoding();
            var flow = editor.Lightbox;

            // The first Next moves to a step whose Next stays disabled until a channel is chosen.
            flow.NextCommand.Execute(null);
            Assert.False(flow.NextCommand.CanExecute(null));
            ChooseChannel(editor);
            flow.NextCommand.Execute(null);
            flow.FinishCommand.Execute(null);

            Assert.Single(main.PropertiesSheet.SerialDecoderList);
            Assert.Null(main.SerialDecoders.Editor);
        }

        [Fact]
        public void ChoosingAProtocolShowsItsDataSourcesAndOptions()
        {
            var (_, editor) = PressSerialDecoding();
            editor.Decoders.SerialDecoders.Single(d => d.Name == "SPI").SelectCommand.Execute(null);

            // SPI is expected to offer three data sources: two edge sources and then one analog
            // source. The decoder's name starts as the protocol name.
            Assert.Equal(new[] { typeof(EdgeSerialDataSourceViewModel), typeof(EdgeSerialDataSourceViewModel), typeof(AnalogSerialDataSourceViewModel) },
                editor.Configuration.DataSources.Select(d => d.GetType()));
            Assert.Equal("SPI", editor.Display.SerialDecodingNameOptionViewModel.Name);
            Assert.Single(editor.Decoders.SerialDecoders, d => d.IsSelected);
        }

        [Fact]
        public void EachKindOfOptionHasItsViewModel()
        {
            var (_, editor) = PressSerialDecoding();

            // The default protocol offers one option of each of these types in this order. The
            // later option tests rely on that when they take Single of a type.
            Assert.Equal(new[] { typeof(BaudRateAdvancedOptionViewModel), typeof(IntegerAdvancedOptionViewModel), typeof(FloatAdvancedOptionViewModel),
                    typeof(ShortEnumAdvancedOptionViewModel), typeof(LongEnumAdvancedOptionViewModel), typeof(BoolAdvancedOptionViewModel), typeof(AdvancedOptionItemViewModel), typeof(PlaceholderAdvancedOptionViewModel) },
                editor.Configuration.AdvancedOptions.Select(o => o.GetType()));
        }

        [Fact]
        public void NumericOptionsStayWithinTheirLimits()
        {
            var (_, editor) = PressSerialDecoding();
            var bits = editor.Configuration.AdvancedOptions.OfType<IntegerAdvancedOptionViewModel>().Single();
            var baud = editor.Configuration.AdvancedOptions.OfType<BaudRateAdvancedOptionViewModel>().Single();

            // The integer option rounds 7.6 to 8, and two steps up reach only 9, which is its
            // upper limit.
            bits.CurrentValue = new Common.Types.Engineering.EngineeringNumber(7.6, default);
            Assert.Equal(8, bits.CurrentValue.Value);
            bits.NextValue.Execute(null);
            bits.NextValue.Execute(null);
            Assert.Equal(9, bits.CurrentValue.Value);

            // Next moves the baud rate to the next preset, 19200 from the default. From a value
            // above the range it is expected to stop at Range.Max.
            baud.Next.Execute(null);
            Assert.Equal(19200, baud.CurrentValue.Value);
            baud.CurrentValue = new Common.Types.Engineering.EngineeringNumber(200000, default);
            baud.Next.Execute(null);
            Assert.Equal(baud.Range.Max.Value, baud.CurrentValue.Value);
        }

        [Fact]
        public void ChoiceOptionsHoldTheChoiceMade()
        {
            var (_, editor) = PressSerialDecoding();
            var parity = editor.Configuration.AdvancedOptions.OfType<ShortEnumAdvancedOptionViewModel>().Single();
            var idleHigh = editor.Configuration.AdvancedOptions.OfType<BoolAdvancedOptionViewModel>().Single();
            var timeout = editor.Configuration.AdvancedOptions.OfType<AdvancedOptionItemViewModel>().Single();

            var bitOrder = editor.Configuration.AdvancedOptions.OfType<LongEnumAdvancedOptionViewModel>().Single().AutoCompleteListBoxViewModel;
            bitOrder.SelectedItem = bitOrder.ItemSource[1];
            // Picking the second item of the long enum list sets the decoder's fifth option to 1.
            Assert.Equal(1, editor.Decoder.Options[4].Value);

            parity.SelectedValue = "Even";
            // "Unknown" is not one of the choices, so the option keeps Even, whose value is 2.
            parity.SelectedValue = "Unknown";
            idleHigh.SetFalse.Execute(null);
            timeout.Select.Execute(null);

            Assert.Equal(2, parity.Option.Value);
            Assert.True(idleHigh.IsFalse);
            Assert.True(timeout.IsSelected);
        }

        [Fact]
        public void EdgeSettingsWaitForAChannel()
        {
            var (_, editor) = PressSerialDecoding();
            var data = Assert.IsType<EdgeSerialDataSourceViewModel>(editor.Configuration.DataSources.Single());

            // Until a channel is chosen, the threshold is disabled, invert can't run and the
            // editor can't finish.
            Assert.False(data.ThresholdEnabled);
            Assert.False(data.InvertOn.CanExecute(null));
            Assert.False(editor.CanFinish);

            ChooseChannel(editor);
            data.InvertOn.Execute(null);
            // One step up and two steps down leave the hysteresis at 0.
            data.IncreaseHysteresis.Execute(null);
            data.DecreaseHysteresis.Execute(null);
            data.DecreaseHysteresis.Execute(null);

            Assert.True(data.IsInverted);
            Assert.Equal(0, data.Hysteresis.Value);
            Assert.True(editor.CanFinish);
        }

        [Fact]
        public void ANameMustBeUniqueAndNotBlank()
        {
            var (main, editor) = PressSerialDecoding();
            ChooseChannel(editor);
            main.SerialDecoders.Finish();
            var second = main.SerialDecoders.AddDecoder();
            ChooseChannel(second);
            var name = second.Display.SerialDecodingNameOptionViewModel;

            // The second decoder starts with the same default name as the first, so the name is
            // invalid and Finish returns false. A blank name is rejected too.
            Assert.False(name.IsValid);
            Assert.False(main.SerialDecoders.Finish());
            name.Name = " ";
            Assert.False(name.IsValid);
            name.Name = "Second";
            Assert.True(main.SerialDecoders.Finish());
            Assert.Equal(2, main.PropertiesSheet.SerialDecoderList.Count);
        }

        [Fact]
        public void DisplayFormatsComeFromTheDisplayTypes()
        {
            var (_, editor) = PressSerialDecoding();
            var table = editor.Display.TableDisplayFormatViewModel;

            table.DisplayType = "Binary";
            // "Octal" is not one of the available types, so the table format stays Binary; the
            // graph format keeps its own Hex setting.
            table.DisplayType = "Octal";

            Assert.Equal(new[] { "Hex", "Binary", "Decimal", "Ascii" }, table.AvailableDisplayTypes);
            Assert.Equal(ByteDisplayType.Binary, editor.Decoder.TableFormat);
            Assert.Equal(ByteDisplayType.Hex, editor.Decoder.GraphFormat);
        }

        [Fact]
        public void CancelAddsNothingAndDeleteRemovesTheDecoder()
        {
            var (main, editor) = PressSerialDecoding();
            ChooseChannel(editor);
            // Cancel drops the editor's decoder, so the engine's list stays empty.
            main.SerialDecoders.Cancel();
            Assert.Empty(main.SerialDecoders.Engine.Decoders);

            ChooseChannel(main.SerialDecoders.AddDecoder());
            main.SerialDecoders.Finish();
            // Delete on the sheet's entry removes the decoder from both the sheet and the engine.
            main.PropertiesSheet.SerialDecoderList.Single().Delete.Execute(null);

            Assert.Empty(main.PropertiesSheet.SerialDecoderList);
            Assert.Empty(main.SerialDecoders.Engine.Decoders);
        }
    }
}
