/*
 * Keeps one thumbnail view model per buffer held in the buffer model and places them in a grid of
 * the size the view reports. On a buffer change, the thumbnail list is rebuilt if the buffer
 * numbers differ, and the thumbnails are then rearranged. Changes to the matrix size, the scroll
 * offset or the capture time option also rearrange them. Arranging sets, for each thumbnail,
 * whether it is selected, shown and timestamped, and where it sits in points. A change of the
 * chosen thumbnail size name is relayed to the view.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.WaveformNavigator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>
    /// The waveform navigator: a thumbnail of each buffer held, laid out in the columns and rows
    /// its view has room for from the first one scrolled to, the shown buffer selected.
    /// </summary>
    public class ThumbnailViewerViewModel : ViewModelBase
    {
        private readonly WaveformBufferModel buffers;
        private readonly ThumbnailSizeViewModel thumbnailSize;
        private readonly CaptureTimeVisibilityOptionViewModel captureTime;
        /// <summary>
        /// Holds the thumbnail size and capture time subscriptions so that Dispose can drop both at
        /// once.
        /// </summary>
        private readonly IDisposable subscriptions;
        private Size matrixDimensions;
        private Size size;
        private int xOffset;
        private double ratio;

        public ThumbnailViewerViewModel(WaveformBufferModel buffers, ThumbnailSizeViewModel thumbnailSize, CaptureTimeVisibilityOptionViewModel captureTime)
        {
            this.buffers = buffers;
            this.thumbnailSize = thumbnailSize;
            this.captureTime = captureTime;
            RatioChangeRequest = new ActionCommand<double>(value => Ratio = value);
            buffers.Changed += OnBuffersChanged;
            subscriptions = new System.Reactive.Disposables.CompositeDisposable(
                thumbnailSize.AttachMethodUp(() => thumbnailSize.Size, _ => RaisePropertyChanged(nameof(ThumbnailSizeName))),
                captureTime.AttachMethodUp(() => captureTime.IsCaptureTimeOn, _ => Arrange()));
            // Runs once at construction so the thumbnails and counts match the buffers already
            // held before any Changed event arrives.
            OnBuffersChanged();
        }

        public ObservableCollection<WaveformNavigatorThumbnailViewModel> Buffers { get; } = new ObservableCollection<WaveformNavigatorThumbnailViewModel>();

        public int TotalBufferNumber => buffers.Count;

        public int SelectedBufferIndex => buffers.SelectedIndex;

        public bool IsRunning => buffers.Capture.IsRunning;

        public ThumbnailSize ThumbnailSizeName => thumbnailSize.Size;

        /// <summary>
        /// The thumbnail size in points, as the view draws it.
        /// </summary>
        public Size ThumbnailSize
        {
            get => size;
            set => SetProperty(ref size, value);
        }

        /// <summary>
        /// The columns and rows of thumbnails the view has room for.
        /// </summary>
        public Size ThumbnailMatrixDimensions
        {
            get => matrixDimensions;
            set
            {
                if (SetProperty(ref matrixDimensions, value))
                    Arrange();
            }
        }

        /// <summary>
        /// The first thumbnail shown, after scrolling.
        /// </summary>
        public int XOffset
        {
            get => xOffset;
            set
            {
                if (SetProperty(ref xOffset, Math.Max(0, value)))
                    Arrange();
            }
        }

        /// <summary>
        /// The share of its viewport the navigator asks for: the height its thumbnails need over
        /// the height it has.
        /// </summary>
        public double Ratio
        {
            get => ratio;
            private set => SetProperty(ref ratio, value);
        }

        public ICommand RatioChangeRequest { get; }

        private void OnBuffersChanged()
        {
            var held = buffers.Buffers;
            // Thumbnails are rebuilt only when the list of buffer numbers differs in order or
            // content. Otherwise the existing ones are kept and only rearranged.
            if (!held.Select(b => b.Number).SequenceEqual(Buffers.Select(b => b.BufferNumber)))
            {
                var old = Buffers.ToArray();
                Buffers.Clear();
                for (var i = 0; i < held.Count; i++)
                {
                    // Takes a copy on each pass, so each thumbnail's select action sets its own
                    // position rather than the loop's final value.
                    var index = i;
                    Buffers.Add(new WaveformNavigatorThumbnailViewModel(held[i], () => buffers.SelectedIndex = index));
                }
                // The old thumbnails are disposed only after the new ones are in the collection.
                foreach (var thumbnail in old)
                    thumbnail.Dispose();
            }
            Arrange();
            RaisePropertyChanged(nameof(TotalBufferNumber));
            RaisePropertyChanged(nameof(SelectedBufferIndex));
            RaisePropertyChanged(nameof(IsRunning));
        }

        private void Arrange()
        {
            // With no width reported, all thumbnails share one row, and Max keeps the column count
            // at least 1.
            var columns = matrixDimensions.Width > 0 ? matrixDimensions.Width : Math.Max(1, Buffers.Count);
            // With no height reported, every thumbnail counts as shown.
            var shown = matrixDimensions.Height > 0 ? columns * matrixDimensions.Height : Buffers.Count;
            for (var i = 0; i < Buffers.Count; i++)
            {
                var thumbnail = Buffers[i];
                // Example: with 3 columns, 2 rows and XOffset 2, six thumbnails are shown. The one
                // at index 5 has place 3 and sits at column 0, row 1, which is (0,
                // ThumbnailSize.Height). Index 8 (place 6) and index 1 (place -1) are hidden.
                var place = i - xOffset;
                thumbnail.Selected = i == buffers.SelectedIndex;
                thumbnail.IsTimestampVisible = captureTime.IsCaptureTimeOn;
                thumbnail.IsVisible = place >= 0 && place < shown;
                // Thumbnails scrolled past are clamped to place 0, so they sit at the origin while
                // hidden.
                thumbnail.Position = new Point(Math.Max(0, place) % columns * size.Width, Math.Max(0, place) / columns * size.Height);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                buffers.Changed -= OnBuffersChanged;
                subscriptions.Dispose();
                foreach (var thumbnail in Buffers)
                    thumbnail.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
