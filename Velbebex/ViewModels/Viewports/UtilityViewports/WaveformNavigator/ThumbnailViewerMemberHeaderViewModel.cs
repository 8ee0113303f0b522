namespace Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator
{
    /// <summary>
    /// Tab of the utility viewport member that shows ThumbnailViewerViewModel.
    /// </summary>
    public class ThumbnailViewerMemberHeaderViewModel : MemberHeaderViewModel
    {
        public ThumbnailViewerMemberHeaderViewModel(string name, ThumbnailViewerMemberBodyViewModel body) : base(name, body)
        {
        }
    }
}
