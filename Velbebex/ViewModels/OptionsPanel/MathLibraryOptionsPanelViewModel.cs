using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The maths channels options panel: the library and loaded maths channels, and the chosen
    /// one's scale and offset.
    /// </summary>
    public class MathLibraryOptionsPanelViewModel : ViewModelBase
    {
        public MathLibraryOptionsPanelViewModel(MathChannelCollectionsViewModel mathChannelCollectionsViewModel)
        {
            MathChannelCollectionsViewModel = mathChannelCollectionsViewModel;
        }

        public MathChannelCollectionsViewModel MathChannelCollectionsViewModel { get; }
    }
}
