using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.SerialDecoding;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.Toolbars;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The properties sheet down the left of the main window, which holds the tools panel, the
    /// signal generator, the digital ports and the digital groups; each opens its options in the
    /// options panel.
    /// </summary>
    public class PropertiesSheetViewModel : ViewModelBase
    {
        private bool visible = true;

        public PropertiesSheetViewModel(ToolsPanelViewModel toolsPanelViewModel, OptionsPanelViewModel optionsPanel)
        {
            ToolsPanelViewModel = toolsPanelViewModel;
            SignalGeneratorGroupViewModel = new SignalGeneratorGroupViewModel(new Velbebex.GarraRio.SignalGenerator(), optionsPanel.Show);
            DigitalGroupsList = new SynchronizedCollection<DigitalGroupViewModel>();
            var ports = DigitalPort.CreateDevicePorts();
            var createDigitalGroup = new CreateDigitalGroupViewModel(DigitalGroupsList, ports.SelectMany(port => port.Pins).ToArray(), optionsPanel.Show);
            DigitalPortsList = new SynchronizedCollection<DigitalPortGroupViewModel>(ports.Select(port => new DigitalPortGroupViewModel(port, createDigitalGroup, optionsPanel.Show)));
            var references = new ReferenceWaveformListViewModel(() => optionsPanel.Show(ReferenceWaveformOptionsPanelViewModel));
            ReferenceWaveformList = references.Items;
            ReferenceWaveformOptionsPanelViewModel = new ReferenceWaveformOptionsPanelViewModel(ChannelList, references);
            MathLibraryOptionsPanelViewModel = new MathLibraryOptionsPanelViewModel(new MathChannelCollectionsViewModel(
                MathsChannelList,
                () => ChannelList.Select(channel => channel.ChannelGroupViewModel.ChannelName).ToArray(),
                () => optionsPanel.Show(MathLibraryOptionsPanelViewModel)));
        }

        public ToolsPanelViewModel ToolsPanelViewModel { get; }

        /// <summary>
        /// The input channels, each shown as its channel group.
        /// </summary>
        public ObservableCollection<ChannelOptionsViewModel> ChannelList { get; } = new ObservableCollection<ChannelOptionsViewModel>();

        /// <summary>
        /// The serial decoders added, each shown as its decoder group.
        /// </summary>
        public ObservableCollection<SerialDecoderGroupViewModel> SerialDecoderList { get; } = new ObservableCollection<SerialDecoderGroupViewModel>();

        public bool Visible
        {
            get => visible;
            set => SetProperty(ref visible, value);
        }

        public SignalGeneratorGroupViewModel SignalGeneratorGroupViewModel { get; }

        public ISynchronizedCollection<DigitalPortGroupViewModel> DigitalPortsList { get; }

        public ISynchronizedCollection<DigitalGroupViewModel> DigitalGroupsList { get; }

        /// <summary>
        /// The reference waveforms made, each shown as its group.
        /// </summary>
        public ISynchronizedCollection<ReferenceWaveformOptionsViewModel> ReferenceWaveformList { get; }

        /// <summary>
        /// The panel the Reference Waveforms tool and each reference waveform's row open.
        /// </summary>
        public ReferenceWaveformOptionsPanelViewModel ReferenceWaveformOptionsPanelViewModel { get; }

        /// <summary>
        /// The maths channels checked in the maths channels panel, each shown as its group.
        /// </summary>
        public ISynchronizedCollection<MathsChannelOptionsViewModel> MathsChannelList { get; } = new SynchronizedCollection<MathsChannelOptionsViewModel>();

        /// <summary>
        /// The panel the Math Channels tool and each maths channel's row open.
        /// </summary>
        public MathLibraryOptionsPanelViewModel MathLibraryOptionsPanelViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ToolsPanelViewModel.Dispose();
                foreach (var channel in ChannelList)
                    channel.Dispose();
                SignalGeneratorGroupViewModel.Dispose();
                ReferenceWaveformOptionsPanelViewModel.Dispose();
                foreach (var port in DigitalPortsList)
                    port.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
