using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// The ranges step of the probe editor, which only tells that probe ranges are to come.
    /// </summary>
    public class ProbeRangesViewModel : ValidatingTabViewModelBase
    {
        public ProbeRangesViewModel()
            : base("Probes.Ranges", "IconsImages.Probes_Ranges")
        {
        }
    }
}
