using System;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.ChannelOptions;

namespace SerialDecodingViews
{
    /// <summary>
    ///     <see cref="ChannelLabelsViewportMemberView"/> is a UI View which displays all of the channels and their position within the
    ///     Scope View ChannelsViewport.
    /// </summary>
    public class ChannelLabelsViewportMemberView : ThemedView
    {
        // ----------

        private ChannelLabelPanel _channelsCollectionView;
        
        private readonly ChannelLabelsViewportMemberViewModel _viewModel;

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        private readonly int _minimumViewHeight;

        private readonly int _maximumViewHeight;

        private static readonly int DefaultViewHeight = (int)SpacingMetrics.LeadingInset;

        private static readonly int ChannelRowHeight = (int)SpacingMetrics.LeadingInset;
        
        // ----------

        /// <summary>
        ///     Constructor for a <see cref="ChannelLabelsViewportMemberView"/>.
        /// </summary>
        /// <param name="viewModel">
        ///     The <see cref="ChannelLabelsViewportMemberViewModel"/> to construct the <see cref="ChannelLabelsViewportMemberView"/> with.
        /// </param>
        public ChannelLabelsViewportMemberView(ChannelLabelsViewportMemberViewModel viewModel)
        {
            _viewModel = viewModel;
            // The height is clamped between one and eight channel rows whatever the channel count
            // is.
            _minimumViewHeight = GetViewHeight(1);
            _maximumViewHeight = GetViewHeight(8);
            Bind();
            // Must run after Bind, because it adds and watches the collection view that Bind
            // creates.
            SubscribeToChannels();
            Layout();
            _viewModel.Invalidate();
        }

        // ----------

        /// <summary>
        ///     Dispose of this <see cref="ChannelLabelsViewportMemberView"/>.
        /// </summary>
        /// <param name="disposing">
        ///     <see langword="true"/> if should dispose of managed resources, otherwise <see langword="false"/>.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _compositeDisposable.Dispose();
            }
            base.Dispose(disposing);
        }
        
        // ----------
        #region Private Methods

        private void Bind()
        {
            _channelsCollectionView = new ChannelLabelPanel(_viewModel.ChannelsCollection, false);

            AddSubview(_channelsCollectionView);

            BackgroundTheme = ThemeArgs.PanelBackground;
        }

        // ----------

        private void Layout()
        {
            var constraints = new[]
            {
                NSLayoutConstraint.Create(_channelsCollectionView, NSLayoutAttribute.Top,    NSLayoutRelation.Equal, this, NSLayoutAttribute.Top,    1, 25),
                NSLayoutConstraint.Create(_channelsCollectionView, NSLayoutAttribute.Left,   NSLayoutRelation.Equal, this, NSLayoutAttribute.Left,   1, SpacingMetrics.CaptionHeight),
                NSLayoutConstraint.Create(_channelsCollectionView, NSLayoutAttribute.Right,  NSLayoutRelation.Equal, this, NSLayoutAttribute.Right,  1, 0),
                NSLayoutConstraint.Create(_channelsCollectionView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
            };
            
            AddConstraints(constraints);

            // Forces an immediate layout pass so Frame has a real height before Invalidate and any
            // ratio calculation.
            ViewLayoutHelpers.LayoutSubviewsRecursively(this);
        }

        // ----------

        private void SubscribeToChannels()
        {
            _compositeDisposable.Add(_channelsCollectionView);

            ((INotifyCollectionChanged)_viewModel.ChannelsCollection).CollectionChanged += ChannelsCollectionChanged;

            // Unhooks the handler on dispose so the view model's collection no longer calls into a
            // disposed view.
            _compositeDisposable.Add(Disposable.Create(UnsubscribeFromChannels));
        }

        private void UnsubscribeFromChannels()
        {
            ((INotifyCollectionChanged)_viewModel.ChannelsCollection).CollectionChanged -= ChannelsCollectionChanged;
        }

        /// <summary>
        /// Calculate the height of the collection view based on the provided channel count.
        /// </summary>
        /// <param name="channelCount">
        /// The count of channels to use for the calculation.
        /// </param>
        /// <returns>
        /// The resulting height.
        /// </returns>
        private static int GetViewHeight(int channelCount)
        {
            // Top inset 25 plus one DefaultViewHeight, plus 22 + ChannelRowHeight for each
            // channel. For example, with LeadingInset = 20, 2 channels give 25 + 20 + 2 × 42 =
            // 129.
            return 25 + DefaultViewHeight + channelCount * (22 + ChannelRowHeight);
        }

        /// <summary>
        /// Recalculates the height ratio whenever the frame height changes.
        /// </summary>
        /// <param name="newSize">
        /// The new size.
        /// </param>
        public override void SetFrameSize(CGSize newSize)
        {
            // Compared before base.SetFrameSize, because after that call Frame already holds the
            // new height and the values would always match.
            bool previousHeightWasAssigned = newSize.Height != Frame.Height;

            base.SetFrameSize(newSize);

            if (previousHeightWasAssigned)
            {
                CalculateRatio();
            }
        }

        private void ChannelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CalculateRatio();
        }

        private void CalculateRatio()
        {
            int count = _viewModel.ChannelsCollection.Count;

            int calculatedHeight = GetViewHeight(count);
            // Clamp the target height to the range for 1 to 8 channels.
            int height = Math.Min(Math.Max(_minimumViewHeight, calculatedHeight), _maximumViewHeight);

            // The ratio is the target height over the current height, such as 129 / 258 = 0.5. The
            // view model gets a scale factor, not an absolute height.
            double ratio = height / (double)Frame.Height;

            // When the view is already at the target height, no request is sent, which stops the
            // resize from triggering itself again through SetFrameSize. An empty collection sends
            // no request either.
            if (height == Frame.Height || count < 1)
            {
                return;
            }

            _viewModel.RatioChangeRequest.Execute(ratio);
        }

        #endregion
    }
}
