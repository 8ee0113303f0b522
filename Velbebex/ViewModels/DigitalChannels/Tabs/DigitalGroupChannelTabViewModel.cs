using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DigitalChannels.Groups;

namespace Velbebex.ViewModels.DigitalChannels.Tabs
{
    /// <summary>
    /// The channels tab of a digital group: which pins the group holds, and in what order.
    /// </summary>
    public class DigitalGroupChannelTabViewModel : ViewModelBase
    {
        public DigitalGroupChannelTabViewModel(GroupPinsViewModel groupPinsViewModel)
        {
            GroupPinsViewModel = groupPinsViewModel;
        }

        public GroupPinsViewModel GroupPinsViewModel { get; }
    }
}
