using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;

namespace SerialDecodingViews
{
   public class ThumbnailMemberBody : MemberBodyView
   {
      /// <summary>
      /// Waveform navigator body pane; all behaviour comes from MemberBodyView.
      /// </summary>
      public ThumbnailMemberBody(ThumbnailViewerMemberBodyViewModel viewModel) : base(viewModel)
      {
      }
   }
}
