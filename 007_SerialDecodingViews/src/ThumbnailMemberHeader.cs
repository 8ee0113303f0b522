using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;

namespace SerialDecodingViews
{
  public class ThumbnailMemberHeader : MemberHeaderView
  {
    /// <summary>
    /// Waveform navigator header using the "Toolbars.WaveformNavigator.Label" key, with flag true.
    /// </summary>
    public ThumbnailMemberHeader(ThumbnailViewerMemberHeaderViewModel viewModel) : base(viewModel, "Toolbars.WaveformNavigator.Label", true)
    {
    }
  }
}
