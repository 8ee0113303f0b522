/*
 * Shows either an animated loading image or a scrolling thumbnail grid of waveform buffers,
 * depending on whether the view model is running. The constructor builds both subviews and their
 * constraints, registers handlers for the model's running state, buffer count, thumbnail size and
 * buffer collection, and then invalidates the model. Scroller paging and scroll events write
 * matrix dimensions and an X offset back into the model. Running-state and size changes call
 * Resize, which asks the model for a height ratio. Later frame-size changes rerun Resize until the
 * frame height matches the cached target.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.Services.WaveformNavigator;
using System.Collections.Specialized;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.WaveformNavigator;
using Velbebex.Common.Types.WaveformNavigator;

namespace SerialDecodingViews
{
   public class ThumbnailViewerView : ThemedView
   {
      #region Declarations

      private readonly ThumbnailViewerViewModel _viewModel;
      private StreamImageView _loadingImageView;
      private ScrollerView<WaveformNavigatorThumbnailViewModel> _thumbnailRenderView;
      /// <summary>
      /// True from each Resize until a frame-size change finds Frame.Height equal to
      /// _cachedThumbnailHeight; while true, a mismatched height triggers another Resize.
      /// </summary>
      private bool _firstPass;
      /// <summary>
      /// Target height computed by Resize, truncated to int before it is compared with the frame
      /// height.
      /// </summary>
      private int _cachedThumbnailHeight;
      private readonly CompositeDisposable _disposables = new CompositeDisposable();
      #endregion Declarations

      #region Constructor
      public ThumbnailViewerView(ThumbnailViewerViewModel viewModel)
      {
         _viewModel = viewModel;
         CreateView();
         RegisterEvents();
         // Called after CreateView and RegisterEvents, so the subviews and handlers already exist
         // when the model refreshes.
         _viewModel.Invalidate();
      }

      #endregion Constructor

      #region Methods
      private void CreateView()
      {
         TranslatesAutoresizingMaskIntoConstraints = false;
         Theme = Services.GetThemeArgs(new NSAppearance[] { NSAppearance.GetAppearance(NSAppearance.NameAqua), NSAppearance.GetAppearance(NSAppearance.NameVibrantDark) });

         _loadingImageView = new StreamImageView
         {
            CanDrawSubviewsIntoLayer = true,
            ImageScaling = NSImageScale.ProportionallyUpOrDown,
            Animates = true,
            TranslatesAutoresizingMaskIntoConstraints = false
         };

         // The spinner is disposed together with the subscriptions when this view is disposed.
         _disposables.Add(_loadingImageView);

         AddSubview(_loadingImageView);

         // Initial cell size comes from the model's current size name; later changes go through
         // UpdateThumbnailSize, which resizes the scroller's viewport.
         Size cachedSize = ThumbnailSizeToVelbebexSizeConverter.Convert(_viewModel.ThumbnailSizeName);
         _thumbnailRenderView = new ScrollerView<WaveformNavigatorThumbnailViewModel>(cachedSize.Width, cachedSize.Height)
         {
            TotalItemCount = _viewModel.TotalBufferNumber
         };

         _thumbnailRenderView.PagingChanged += UpdateChange;
         _thumbnailRenderView.VerticalScrollChanged += OnXOffsetChanged;

         AddSubview(_thumbnailRenderView);

         // The thumbnail scroller is pinned to all four edges, while the spinner is pinned only to
         // the leading and trailing edges.
         AddConstraints(new[] {
                        NSLayoutConstraint.Create(_loadingImageView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 0.0F),
                        NSLayoutConstraint.Create(_loadingImageView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 0.0F),
                        NSLayoutConstraint.Create(_loadingImageView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading, 1, 0.0F),
                        NSLayoutConstraint.Create(_loadingImageView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this, NSLayoutAttribute.Trailing, 1, 0.0F),
                        NSLayoutConstraint.Create(_thumbnailRenderView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0.0F),
                        NSLayoutConstraint.Create(_thumbnailRenderView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0.0F),
                        NSLayoutConstraint.Create(_thumbnailRenderView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0.0F),
                        NSLayoutConstraint.Create(_thumbnailRenderView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0.0F)
                       });

         _thumbnailRenderView.SetItems(_viewModel.Buffers.ToArray());
      }

      private void RegisterEvents()
      {
         _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsRunning, IsRunningChange));
         _disposables.Add(_loadingImageView.Localize("CommonTerms.Spinner"));
         _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.TotalBufferNumber, TotalBufferNumberChange));
         _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.ThumbnailSizeName, UpdateThumbnailSize));
         _viewModel.Buffers.CollectionChanged += BufferOrSelectedIndexChanged;
         // Runs once at the end so the first ratio request is made and _firstPass is set before
         // any frame change arrives.
         Resize();
      }

      public override void SetFrameSize(CGSize newSize)
      {
         base.SetFrameSize(newSize);

         // Example: with a cached height of 120, a frame of 100 reruns Resize; a later frame of
         // exactly 120 clears _firstPass and stops the loop.
         if (_firstPass)
         {
            if (Frame.Height != _cachedThumbnailHeight)
            {
               Resize();
            }
            else
            {
               _firstPass = false;
            }
         }
      }

      private void Resize()
      {
         Size sizeInPlotPix = ThumbnailSizeToVelbebexSizeConverter.Convert(_viewModel.ThumbnailSizeName);

         double newHeight = sizeInPlotPix.Height;

         Size xyNumberRatio = _viewModel.ThumbnailMatrixDimensions;

         // If the matrix width is smaller than the buffer count, the height doubles. For example,
         // with a thumbnail height of 60, a matrix width of 4 and 6 buffers, newHeight becomes
         // 120.
         if (xyNumberRatio.Width < _viewModel.TotalBufferNumber)
         {
            newHeight = sizeInPlotPix.Height * 2;
         }

         CGRect frame = Frame;

         _cachedThumbnailHeight = (int)newHeight;

         // This is a plain double division: 120 / 100 gives 1.2, and a zero frame height gives
         // positive infinity.
         double newRatio = newHeight / frame.Height;

         _viewModel.RatioChangeRequest.Execute(newRatio);

         _firstPass = true;
      }

      private void UpdateThumbnailSize(ThumbnailSize newSize)
      {
         Size sizeInPlotPix = ThumbnailSizeToVelbebexSizeConverter.Convert(newSize);
         // The viewport is resized first, then the model's pixel size is updated, and only then
         // does Resize recompute the height from the new size name.
         _thumbnailRenderView.ResizeViewport(sizeInPlotPix.Width, sizeInPlotPix.Height);
         _viewModel.ThumbnailSize = sizeInPlotPix;
         Resize();
      }

      private void BufferOrSelectedIndexChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // Any collection change rebuilds the whole item array and then moves the slider to the
         // selected buffer.
         _thumbnailRenderView.SetItems(_viewModel.Buffers.ToArray());
         _thumbnailRenderView.UpdateSlider(_viewModel.SelectedBufferIndex);
      }

      private void UpdateChange(int x, int y)
      {
         // These dimensions feed the width check in Resize that decides between one thumbnail
         // height and two.
         _viewModel.ThumbnailMatrixDimensions = new Size(x, y);
      }

      public void OnXOffsetChanged(int start)
      {
         _viewModel.XOffset = start;
      }

      private void IsRunningChange(bool value)
      {
         SpinnerChange(value);
         Resize();
      }

      private void SpinnerChange(bool value)
      {
         // The spinner and the grid are never visible at the same time.
         _loadingImageView.Hidden = !value;
         _thumbnailRenderView.Hidden = value;

         // When running stops, the slider and items are refreshed, because changes may have
         // arrived while the grid was hidden.
         if (!value)
         {
            _thumbnailRenderView.UpdateSlider(_viewModel.SelectedBufferIndex);
            _thumbnailRenderView.SetItems(_viewModel.Buffers.ToArray());
         }
      }

      /// <summary>
      /// The empty override keeps the base class's mouse-up handling from running.
      /// </summary>
      public override void MouseUp(NSEvent theEvent)
      {
      }

      #region Dispose
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            // The event handlers are detached by hand because they are not in _disposables.
            _thumbnailRenderView.PagingChanged -= UpdateChange;
            _thumbnailRenderView.VerticalScrollChanged -= OnXOffsetChanged;
            _viewModel.Buffers.CollectionChanged -= BufferOrSelectedIndexChanged;
            _disposables.Dispose();
         }

         base.Dispose(disposing);
      }
      #endregion Dispose
      private void TotalBufferNumberChange(int value)
      {
         // Keeps the scroller's item count in step with the model's total buffer number.
         _thumbnailRenderView.TotalItemCount = value;
      }
      #endregion Methods
   }
}
