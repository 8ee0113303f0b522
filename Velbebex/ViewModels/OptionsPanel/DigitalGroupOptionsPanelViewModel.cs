using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DigitalChannels.Tabs;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The options panel of a digital group: its channels and display tabs, and the name of the
    /// tab last chosen.
    /// </summary>
    public class DigitalGroupOptionsPanelViewModel : TabbedOptionsPanelViewModelBase
    {
        public DigitalGroupOptionsPanelViewModel(string groupName, DigitalGroupChannelTabViewModel channelTabViewModel, DigitalGroupDisplayTabViewModel displayTabViewModel)
        {
            GroupName = groupName;
            ChannelTabViewModel = channelTabViewModel;
            DisplayTabViewModel = displayTabViewModel;
        }

        public string GroupName { get; }

        public DigitalGroupChannelTabViewModel ChannelTabViewModel { get; }

        public DigitalGroupDisplayTabViewModel DisplayTabViewModel { get; }
    }
}
