namespace Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator
{
    /// <summary>
    /// Body of the utility viewport member that shows ThumbnailViewerViewModel.
    /// </summary>
    public class ThumbnailViewerMemberBodyViewModel : MemberBodyViewModel
    {
        public ThumbnailViewerMemberBodyViewModel(Velbebex.ViewModels.WaveformNavigator.ThumbnailViewerViewModel content) : base(content)
        {
        }
    }
}
