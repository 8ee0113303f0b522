/*
 * Holds the three waveform navigator option view models handed in by the caller and exposes them
 * to the panel's view.
 */
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.WaveformNavigator;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The waveform navigator's panel: thumbnail size, capture times shown or not, and the most
    /// buffers kept.
    /// </summary>
    public class WaveformNavigatorOptionsPanelViewModel : ViewModelBase
    {
        public WaveformNavigatorOptionsPanelViewModel(ThumbnailSizeViewModel thumbnailSize, CaptureTimeVisibilityOptionViewModel captureTimeVisibility, MaxBuffersViewModel maxBuffers)
        {
            ThumbnailSizeViewModel = thumbnailSize;
            CaptureTimeVisibilityOptionViewModel = captureTimeVisibility;
            MaxBuffersViewModel = maxBuffers;
        }

        public ThumbnailSizeViewModel ThumbnailSizeViewModel { get; }

        public CaptureTimeVisibilityOptionViewModel CaptureTimeVisibilityOptionViewModel { get; }

        public MaxBuffersViewModel MaxBuffersViewModel { get; }

        /// <summary>
        /// Only MaxBuffersViewModel is disposed here. The thumbnail size and capture time
        /// visibility view models are not, so their disposal rests with whoever created them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                MaxBuffersViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
