using System;
using System.Reactive.Disposables;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Channels;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// One input channel's settings as the toolbar's channel group shows them. The option view
    /// models of the channel's panel change them here, so the group and the panel always agree.
    /// </summary>
    public class ChannelGroupViewModel : ViewModelBase
    {
        private readonly StandInChannel channel;
        private readonly Action showPanel;
        private readonly Color startColor;
        private bool isAutoRange;
        private Coupling coupling;
        private bool isDataInverted;
        private EngineeringNumber analogOffset;
        private BandwidthFilter bwFilter;
        private bool isFilterEnabled;
        private int resEnhanceIndex;
        private bool isZeroOffsetActive;
        private Color color;
        private string probeName = string.Empty;
        private bool isPanelOpen;

        public ChannelGroupViewModel(StandInChannel channel, Color color, Action showPanel)
        {
            this.channel = channel;
            startColor = color;
            this.showPanel = showPanel;
            Reset();
            Next = new ActionCommand(() => SelectRange(channel.RangeIndex + 1), () => IsEnabled && channel.RangeIndex < channel.Ranges.Count - 1);
            Previous = new ActionCommand(() => SelectRange(channel.RangeIndex - 1), () => IsEnabled && channel.RangeIndex > 0);
            ShowPanel = new ActionCommand(() => this.showPanel?.Invoke(), () => IsChannelAvailable);
            // The engine's own changes, such as a reset or an auto setup, show here too.
            Action changed = () => { Invalidate(); this.RaiseCommandsCanExecuteChanged(); };
            channel.Changed += changed;
            ShouldDispose(Disposable.Create(() => channel.Changed -= changed));
            channel.WasReset += Reset;
            ShouldDispose(Disposable.Create(() => channel.WasReset -= Reset));
        }

        public StandInChannel Channel => channel;

        public ICommand Next { get; }

        public ICommand Previous { get; }

        /// <summary>
        /// Opens the channel's options panel.
        /// </summary>
        public ICommand ShowPanel { get; }

        public string ChannelName
        {
            get => channel.Name;
            internal set
            {
                if (channel.Name == value)
                    return;
                channel.Name = value;
                RaisePropertyChanged();
            }
        }

        public bool IsEnabled
        {
            get => channel.IsEnabled;
            // The channel tells its change, which raises the properties and checks the commands again.
            internal set => channel.IsEnabled = value;
        }

        public bool IsAutoRange
        {
            get => isAutoRange;
            internal set => SetProperty(ref isAutoRange, value);
        }

        public int RangeIndex => channel.RangeIndex;

        public Range<EngineeringNumber> CurrentRange => RangeAt(channel.RangeIndex);

        public Range<EngineeringNumber> RangeAt(int index)
        {
            var fullScale = channel.Ranges[index];
            return new Range<EngineeringNumber>(new EngineeringNumber(-fullScale, EngineeringUnit.Empty), new EngineeringNumber(fullScale, EngineeringUnit.Empty));
        }

        /// <summary>
        /// Selects the range at the index; an index past either end is ignored. The channel tells
        /// its change, which raises the range and checks the commands again.
        /// </summary>
        public void SelectRange(int index)
        {
            if (index < 0 || index >= channel.Ranges.Count || index == channel.RangeIndex)
                return;
            channel.RangeIndex = index;
        }

        public Coupling Coupling
        {
            get => coupling;
            internal set => SetProperty(ref coupling, value);
        }

        public bool IsDataInverted
        {
            get => isDataInverted;
            internal set => SetProperty(ref isDataInverted, value);
        }

        public EngineeringNumber AnalogOffset
        {
            get => analogOffset;
            internal set => SetProperty(ref analogOffset, value);
        }

        public BandwidthFilter BwFilter
        {
            get => bwFilter;
            internal set
            {
                if (SetProperty(ref bwFilter, value))
                    RaisePropertyChanged(nameof(IsBwFilterEnabled));
            }
        }

        public bool IsBwFilterEnabled => bwFilter != BandwidthFilter.Full;

        public bool IsFilterEnabled
        {
            get => isFilterEnabled;
            internal set => SetProperty(ref isFilterEnabled, value);
        }

        /// <summary>
        /// The index of the chosen resolution enhancement; 0 is none.
        /// </summary>
        public int ResEnhanceIndex
        {
            get => resEnhanceIndex;
            internal set
            {
                if (SetProperty(ref resEnhanceIndex, value))
                    RaisePropertyChanged(nameof(IsResEnhanceEnabled));
            }
        }

        public bool IsResEnhanceEnabled => resEnhanceIndex != 0;

        public bool IsZeroOffsetActive
        {
            get => isZeroOffsetActive;
            internal set => SetProperty(ref isZeroOffsetActive, value);
        }

        public Color Color
        {
            get => color;
            internal set => SetProperty(ref color, value);
        }

        public string ProbeName
        {
            get => probeName;
            internal set => SetProperty(ref probeName, value);
        }

        /// <summary>
        /// The stand-in device has no probe that reports itself, so no connected probe is shown.
        /// </summary>
        public string VelbebexConnectProbe => null;

        public bool ProbeIsVelbebexConnect => false;

        public bool IsChannelAvailable => true;

        public ChannelUnavailableStatus ChannelUnavailableStatus => ChannelUnavailableStatus.Available;

        public bool HasInformationIcon => !IsChannelAvailable;

        public bool IsPanelOpen
        {
            get => isPanelOpen;
            internal set => SetProperty(ref isPanelOpen, value);
        }

        /// <summary>
        /// Puts the settings the group holds back to those the program starts with, as the engine
        /// channel's reset does its own.
        /// </summary>
        private void Reset()
        {
            IsAutoRange = false;
            Coupling = Coupling.Choice1;
            IsDataInverted = false;
            AnalogOffset = new EngineeringNumber(0, EngineeringUnit.Empty);
            BwFilter = BandwidthFilter.Full;
            IsFilterEnabled = false;
            ResEnhanceIndex = 0;
            IsZeroOffsetActive = false;
            Color = startColor;
        }
    }
}
