using System;
using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DigitalChannels.Groups;
using Velbebex.ViewModels.DigitalChannels.Tabs;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.DigitalChannels
{
    /// <summary>
    /// A group of digital pins shown as one channel: its row in the properties sheet and the
    /// options panel the row opens.
    /// </summary>
    public class DigitalGroupViewModel : ViewModelBase
    {
        public DigitalGroupViewModel(int channelIndex, string name, IReadOnlyList<Velbebex.GarraRio.DigitalPin> pins, Action<ViewModelBase> showOption)
        {
            ChannelIndex = channelIndex;
            VirtualChannelName = name;
            OptionsPanel = new DigitalGroupOptionsPanelViewModel(
                name,
                new DigitalGroupChannelTabViewModel(new GroupPinsViewModel(pins)),
                new DigitalGroupDisplayTabViewModel());
            OpenOptionsPanelCommand = new ActionCommand(() => showOption(OptionsPanel));
        }

        public int ChannelIndex { get; }

        public string VirtualChannelName { get; }

        public string IconResourceId => "IconsImages.MSOGroup_Channels_152x72";

        /// <summary>
        /// A group stays shown in the properties sheet once created.
        /// </summary>
        public bool IsVisible => true;

        public DigitalGroupOptionsPanelViewModel OptionsPanel { get; }

        public ICommand OpenOptionsPanelCommand { get; }
    }
}
