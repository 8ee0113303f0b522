using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.Services.WaveformNavigator;
using Velbebex.ViewModels.WaveformNavigator;

namespace SerialDecodingViews
{
    /// <summary>
    /// The view that shows a thumbnail of a waveform in the waveform navigator.
    /// </summary>
    /// <remarks>
    /// The thumbnail shows the waveform image together with its buffer number and timestamp.
    /// </remarks>
    public class WaveformThumbnailView : PinnedConstraintView
    {
        /// <summary>
        /// The view model assocaited with this view.
        /// </summary>
        /// <remarks>
        /// The view model assocaited with this view.
        /// </remarks>
        private readonly WaveformNavigatorThumbnailViewModel _vm;

        /// <summary>
        /// The disposables associated with this view.
        /// </summary>
        /// <remarks>
        /// The disposables associated with this view.
        /// </remarks>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// The image view.
        /// </summary>
        /// <remarks>
        /// The image view.
        /// </remarks>
        private ImageView _imageView;

        /// <summary>
        /// A value indicating whether this view has been disposed.
        /// </summary>
        /// <remarks>
        /// A value indicating whether this view has been disposed.
        /// </remarks>
        private bool _isDisposed;

        /// <summary>
        /// The timestamp label.
        /// </summary>
        /// <remarks>
        /// The timestamp label.
        /// </remarks>
        private ThemedTextField2 _timestampLabel;

        /// <summary>
        /// The buffer number label.
        /// </summary>
        /// <remarks>
        /// The buffer number label.
        /// </remarks>
        private ThemedTextField2 _bufferNumberLabel;

        /// <summary>
        /// The info panel.
        /// </summary>
        /// <remarks>
        /// The info panel.
        /// </remarks>
        private ThemedView _infoPanel;

        /// <summary>
        /// The backing scale factor.
        /// </summary>
        /// <remarks>
        /// The backing scale factor.
        /// </remarks>
        private nfloat _backingScaleFactor = (nfloat)1.0f;

        /// <summary>
        /// The height.
        /// </summary>
        /// <remarks>
        /// The height.
        /// </remarks>
        private int _height;

        /// <summary>
        /// The width.
        /// </summary>
        /// <remarks>
        /// The width.
        /// </remarks>
        private int _width;

        /// <summary>
        /// Gets the timestamp string.
        /// </summary>
        /// <remarks>
        /// Gets the timestamp string.
        /// </remarks>
        /// <returns>
        /// The timestamp string.
        /// </returns>
        /// <param name="timestamp">
        /// The timestamp.
        /// </param>
        private string GetTimestampString(DateTime timestamp)
        {
            return DateTimeToWaveformTimestampStringConverter.ConvertToShortFormat(timestamp);
        }

        /// <summary>
        /// Handles the did change backing properties event.
        /// </summary>
        /// <remarks>
        /// Handles the did change backing properties event.
        /// </remarks>
        public override void DidChangeBackingProperties()
        {
            base.DidChangeBackingProperties();
            // The window is null until the view is added to one, and then the scale falls back to
            // 1.0. The resize that follows pushes the pixel size again, because moving to a Retina
            // screen changes the pixel count while the frame stays the same.
            this._backingScaleFactor = Window?.BackingScaleFactor ?? 1.0f;
            Resize();
        }

        /// <summary>
        /// Handles the mouse up event.
        /// </summary>
        /// <remarks>
        /// Handles the mouse up event.
        /// </remarks>
        /// <param name="theEvent">
        /// The event.
        /// </param>
        public override void MouseUp(NSEvent theEvent)
        {
            // Any mouse-up inside the thumbnail selects its buffer. The event is not passed on to
            // the base class.
            _vm.SelectedCommand.Execute(null);
        }

        /// <summary>
        /// Sets the size of the frame.
        /// </summary>
        /// <remarks>
        /// Sets the size of the frame.
        /// </remarks>
        /// <param name="newSize">
        /// The new size.
        /// </param>
        public override void SetFrameSize(CGSize newSize)
        {
            base.SetFrameSize(newSize);
            // The base frame must be set first, because Resize reads Frame to work out the new
            // pixel size.
            Resize();
        }

        /// <summary>
        /// Resizes this instance.
        /// </summary>
        /// <remarks>
        /// Resizes this instance.
        /// </remarks>
        private void Resize()
        {
            // Frame size is in points, but the view model needs device pixels for rendering, so it
            // is multiplied by the backing scale factor and floored. Example: a 120.5 x 80 point
            // frame on a 2.0 scale display gives 241 x 160 pixels. Non-integral scaled sizes round
            // down, so the image never exceeds the frame.
            var width = (int)Math.Floor(_backingScaleFactor * Frame.Width);
            var height = (int)Math.Floor(_backingScaleFactor * Frame.Height);

            // The view model is only told about a size when the whole-pixel size actually differs.
            // Repeated frame or backing updates that round to the same pixels therefore do not
            // cause a re-render.
            if ((_height != height) || (_width != width))
            {
                _height = height;
                _width = width;
                _vm.Size = new Size(_width, _height);
            }
        }

        /// <summary>
        /// Updates the info panel theme to unselected.
        /// </summary>
        /// <remarks>
        /// Updates the info panel theme to unselected.
        /// </remarks>
        private void UpdateInfoPanelThemeToUnselected()
        {
            _infoPanel.BorderTheme = ThemeArgs.ChromeContainer2;
            _infoPanel.BorderWidth = 1.0f;
            _infoPanel.CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
        }

        /// <summary>
        /// Updates the info panel theme to selected.
        /// </summary>
        /// <remarks>
        /// Updates the info panel theme to selected.
        /// </remarks>
        private void UpdateInfoPanelThemeToSelected()
        {
            // The selected and unselected themes differ only in the colour argument and the
            // offset, 2 against 1. The IsEnabled value is the same in both.
            _infoPanel.BorderTheme = ThemeArgs.PanelLabelOnWhite;
            _infoPanel.BorderWidth = 2.0f;
            _infoPanel.CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        /// <remarks>
        /// Disposes this instance.
        /// </remarks>
        /// <param name="disposing">
        /// If set to <c>true</c> disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The guard makes Dispose idempotent, so bindings and owned subviews are released once
            // even if Dispose runs more than once. The base call still runs on every path,
            // including finalization where disposing is false.
            if (disposing && !_isDisposed)
            {
                // Disposing the composite detaches every view-model binding and disposes the info
                // panel and both labels. After this the handlers that check _isDisposed ignore any
                // late notifications.
                _disposables.Dispose();
                _isDisposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called when the buffer number changes.
        /// </summary>
        /// <remarks>
        /// Called when the buffer number changes.
        /// </remarks>
        /// <param name="bufferNumber">
        /// The buffer number.
        /// </param>
        private void OnBufferNumberChanged(int bufferNumber)
        {
            // Bindings may still fire after disposal, and the labels they would touch have already
            // been disposed.
            if (_isDisposed == false)
            {
                _bufferNumberLabel.StringValue = bufferNumber.ToString();
            }
        }

        /// <summary>
        /// Called when the selection changes.
        /// </summary>
        /// <remarks>
        /// Called when the selection changes.
        /// </remarks>
        /// <param name="isSelected">
        /// If set to <c>true</c> is selected.
        /// </param>
        private void OnSelectedChanged(bool isSelected)
        {
            if (_isDisposed == false)
            {
                if (isSelected)
                {
                    UpdateInfoPanelThemeToSelected();
                }
                else
                {
                    UpdateInfoPanelThemeToUnselected();
                }
            }
        }

        /// <summary>
        /// Called when the visibility changes.
        /// </summary>
        /// <remarks>
        /// Called when the visibility changes.
        /// </remarks>
        /// <param name="isVisible">
        /// If set to <c>true</c> is visible.
        /// </param>
        private void OnIsVisibleChanged(bool isVisible)
        {
            if (_isDisposed == false)
            {
                this.Hidden = (isVisible == false);
            }
        }

        /// <summary>
        /// Called when the image changes.
        /// </summary>
        /// <remarks>
        /// Called when the image changes.
        /// </remarks>
        /// <param name="image">
        /// The image.
        /// </param>
        private void OnImageChanged(IImage image)
        {
            // This handler has no disposed check, unlike the other handlers, so the null guard is
            // the only early exit.
            if (image == null)
            {
                return;
            }
            // The previous CGImage is disposed before it is replaced so that its native bitmap is
            // released right away rather than at finalization. A null image from the view model
            // leaves the current picture in place instead of blanking it.
            var cgImage = _imageView.Image;
            if (cgImage != null)
            {
                cgImage.Dispose();
            }
            _imageView.Image = ThemeColorExtensions.ToCGImage(image);
        }

        /// <summary>
        /// Called when the position changes.
        /// </summary>
        /// <remarks>
        /// Called when the position changes.
        /// </remarks>
        /// <param name="position">
        /// The position.
        /// </param>
        private void OnPositionChanged(Point position)
        {
            if (_isDisposed == false)
            {
                this.Alignment = position;
            }
        }

        /// <summary>
        /// Called when the timestamp changes.
        /// </summary>
        /// <remarks>
        /// Called when the timestamp changes.
        /// </remarks>
        /// <param name="timestamp">
        /// The timestamp.
        /// </param>
        private void OnTimestampChanged(DateTime timestamp)
        {
            _timestampLabel.StringValue = GetTimestampString(timestamp);
        }

        /// <summary>
        /// Called when the timestamp visibility changes.
        /// </summary>
        /// <remarks>
        /// Called when the timestamp visibility changes.
        /// </remarks>
        /// <param name="isVisible">
        /// If set to <c>true</c> is visible.
        /// </param>
        private void OnIsTimestampVisibleChanged(bool isVisible)
        {
            _timestampLabel.Hidden = (isVisible == false);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformThumbnailView"/> class.
        /// </summary>
        /// <remarks>
        /// Initializes a new instance of the <see cref="WaveformThumbnailView"/> class.
        /// </remarks>
        /// <param name="viewModel">
        /// The view model.
        /// </param>
        public WaveformThumbnailView(WaveformNavigatorThumbnailViewModel viewModel)
        {
            // The order matters here. The subviews must exist before the bindings are attached,
            // because the handlers write to them. Invalidate comes last so the view model pushes
            // its current values into views that are already bound.
            _vm = viewModel;

            CreateViews();
            RegisterBindings();
            _vm.Invalidate();
        }

        /// <summary>
        /// Creates the views.
        /// </summary>
        /// <remarks>
        /// Creates the views.
        /// </remarks>
        private void CreateViews()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            _infoPanel = new ThemedView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundTheme = ThemeArgs.ThumbnailViewOnWhite
            };
            _imageView = new ImageView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                InterpolationQuality = CGInterpolationQuality.None
            };
            _bufferNumberLabel = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.BoldFontMedium,
                MaximumNumberOfLines = 1,
                LineBreakMode = NSLineBreakMode.TruncatingTail,
                TextTheme = ThemeArgs.PanelLabelOnWhite
            };
            _timestampLabel = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Right,
                Font = AppFonts.BoldFontMedium,
                MaximumNumberOfLines = 1,
                LineBreakMode = NSLineBreakMode.TruncatingTail,
                TextTheme = ThemeArgs.PanelLabelOnWhite
            };

            // The image view is added first so it sits below the two labels, which are drawn over
            // the top edge of the waveform.
            _infoPanel.AddSubview(_imageView);
            _infoPanel.AddSubview(this._bufferNumberLabel);
            _infoPanel.AddSubview(this._timestampLabel);
            AddSubview(_infoPanel);

            // Only the info panel and the labels are placed in the composite. The image view's
            // CGImage is released in OnImageChanged instead.
            _disposables.Add(this._infoPanel);
            _disposables.Add(this._bufferNumberLabel);
            _disposables.Add(this._timestampLabel);

            CreateLayoutAndViewConstraints();
        }

        /// <summary>
        /// Creates the layout and view constraints.
        /// </summary>
        /// <remarks>
        /// Creates the layout and view constraints.
        /// </remarks>
        private void CreateLayoutAndViewConstraints()
        {
            // The info panel is inset 2 points on every side of this view, which leaves a border
            // in which the selection styling can show. Each label is 24 points high and pinned 4
            // points in from the panel's top corners. The inequality constraints keep the buffer
            // number to the left of the timestamp's right edge, so on a narrow thumbnail the text
            // is truncated at the tail instead of the labels overlapping.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_infoPanel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 2.0f),
                NSLayoutConstraint.Create(_infoPanel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 2.0f),
                NSLayoutConstraint.Create(_infoPanel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, -2.0f),
                NSLayoutConstraint.Create(_infoPanel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, -2.0f),

                NSLayoutConstraint.Create(this._bufferNumberLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 24.0f),
                NSLayoutConstraint.Create(this._bufferNumberLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._infoPanel, NSLayoutAttribute.Left, 1.0f, 4.0f),
                NSLayoutConstraint.Create(this._bufferNumberLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._infoPanel, NSLayoutAttribute.Top, 1.0f, 4.0f),
                NSLayoutConstraint.Create(this._bufferNumberLabel, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this._timestampLabel, NSLayoutAttribute.Right, 1.0f, 0.0f),

                NSLayoutConstraint.Create(this._timestampLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 24.0f),
                NSLayoutConstraint.Create(this._timestampLabel, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, this._bufferNumberLabel, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this._timestampLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._infoPanel, NSLayoutAttribute.Top, 1.0f, 4.0f),
                NSLayoutConstraint.Create(this._timestampLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._infoPanel, NSLayoutAttribute.Right, 1.0f, -4.0f),
            });
            // The image fills the whole info panel, so its frame matches the panel's size, which
            // is the frame minus 4 points on each axis.
            this._infoPanel.AddConstraints(new[] {
                NSLayoutConstraint.Create(this._imageView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._infoPanel, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this._imageView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._infoPanel, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this._imageView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._infoPanel, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this._imageView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._infoPanel, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
            });
        }

        /// <summary>
        /// Registers the bindings.
        /// </summary>
        /// <remarks>
        /// Registers the bindings.
        /// </remarks>
        private void RegisterBindings()
        {
            // The first five bindings are attached through the view and the last two through the
            // view model. Every subscription goes into _disposables so that Dispose detaches it.
            this._disposables.Add(this.AttachMethodUp(_vm, () => _vm.BufferNumber, OnBufferNumberChanged));
            this._disposables.Add(this.AttachMethodUp(_vm, () => _vm.Selected, OnSelectedChanged));
            this._disposables.Add(this.AttachMethodUp(_vm, () => _vm.IsVisible, OnIsVisibleChanged));
            this._disposables.Add(this.AttachMethodUp(_vm, () => _vm.Image, OnImageChanged));
            this._disposables.Add(this.AttachMethodUp(_vm, () => _vm.Position, OnPositionChanged));
            this._disposables.Add(this._vm.AttachMethodUp(() => _vm.Timestamp, OnTimestampChanged));
            this._disposables.Add(this._vm.AttachMethodUp(() => _vm.IsTimestampVisible, OnIsTimestampVisibleChanged));
        }
    }
}
