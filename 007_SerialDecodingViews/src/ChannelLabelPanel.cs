/*
 * Shows a synchronized collection of channel label view models as a one-column table, with one
 * ChannelLabelInformationView per row, inside a scroll view pinned to all four edges of the panel.
 * The constructor creates the table and the scroll view first. It then makes the table the scroll
 * view's document and lays it out, so those later steps depend on both fields already being set.
 * Each resize recomputes the table's column width from the panel width, never going below
 * MIN_WIDTH. The table and scroll view are registered in one CompositeDisposable and released
 * together when the panel is disposed.
 */
using System.Reactive.Disposables;
using CoreGraphics;
using Velbebex.MVVM;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions;
using AppKit;
using Foundation;
using System;
using Velbebex.Common.Types.Collections;

namespace SerialDecodingViews
{
    public class ChannelLabelPanel : ThemedView
    {
        private DataTableView<ChannelLabelInformationViewModel> m_listView;
        /// <summary>
        /// Holds the table and the scroll view so Dispose can release both as one unit.
        /// </summary>
        private readonly CompositeDisposable m_disposables;
        private IViewLocator m_viewLocator;
        private readonly ISynchronizedCollection<ChannelLabelInformationViewModel> m_channelLabelInformationViewModels;
        private ThemedScrollView m_scrollView;
        /// <summary>
        /// Passed unchanged to every row view that GetViewForModel creates.
        /// </summary>
        private readonly bool invertNegatives;
        /// <summary>
        /// Lower bound for the column width, so a narrow panel scrolls horizontally instead of
        /// shrinking the column.
        /// </summary>
        private static readonly nfloat MIN_WIDTH = 1024;
        
        public ChannelLabelPanel(ISynchronizedCollection<ChannelLabelInformationViewModel> channelLabelInformationVMs, bool invertNegatives)
        {
            // A null argument fails the type pattern, so null is rejected here with an
            // ArgumentException.
            if(!(channelLabelInformationVMs is ISynchronizedCollection<ChannelLabelInformationViewModel> enumerableViewModels))
                throw new ArgumentException($"{nameof(channelLabelInformationVMs)} Parameter of type {typeof(ISynchronizedCollection<ChannelLabelInformationViewModel>)} must not be null");
            
            m_channelLabelInformationViewModels = enumerableViewModels;

            m_disposables = new CompositeDisposable();
            this.invertNegatives = invertNegatives;
            // Order matters: InitializeView reads both m_listView and m_scrollView, so the two
            // Initialize calls must run before it.
            InitializeListView();
            InitializeScrollView();
            InitializeView();

            m_viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        }
        
        private void InitializeView()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;
            AddSubviews();
            CreateVerticalConstraints();
        }
        
        private void InitializeListView()
        {
            // GetViewForModel is passed as the row factory, so each view model in the collection
            // gets its own ChannelLabelInformationView.
            m_listView = new DataTableView<ChannelLabelInformationViewModel>(m_channelLabelInformationViewModels, GetViewForModel, false) 
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                
                RowHeight = 33,
                TargetColumnCount = 1,
                
                ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None,
                IntercellSpacing = new CGSize(12, 7)
            };
            
            m_disposables.Add(m_listView);
        }
        
        private void InitializeScrollView()
        {
            m_scrollView = new ThemedScrollView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                
                AutohidesScrollers = true,
                
                DrawsBackground = false,
                
                HasHorizontalScroller = true,
                HasVerticalScroller = true
            };
            
            m_disposables.Add(m_scrollView);
        }

        private void CreateVerticalConstraints()
        {
            // These constraints relate the scroll view to the panel, which requires the scroll
            // view to already be a subview; InitializeView guarantees this by calling AddSubviews
            // first.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(m_scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, multiplier: 1, constant:  0),
                NSLayoutConstraint.Create(m_scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, multiplier: 1, constant:  0),
                NSLayoutConstraint.Create(m_scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, multiplier: 1, constant:  0),
                NSLayoutConstraint.Create(m_scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, multiplier: 1, constant:  0)
            });
        }
        
        private void AddSubviews()
        {
            m_scrollView.DocumentView = m_listView;
            AddSubview(m_scrollView);
        }

        private ChannelLabelInformationView GetViewForModel(ChannelLabelInformationViewModel model)
        {
            return new ChannelLabelInformationView(model, this.invertNegatives);
        }

        public override void SetFrameSize(CGSize newSize)
        {
            var maxPossibleFrameSizeForScroll = newSize.Width - 16; // 16 width of vertical scrollbar

            // Example: a width of 800 gives 784, which is below 1024, so the column stays at 1024
            // and the table scrolls horizontally. A width of 1200 gives 1184, which is used as is.
            m_listView.ColumnWidth = maxPossibleFrameSizeForScroll > MIN_WIDTH ? maxPossibleFrameSizeForScroll : MIN_WIDTH;
            base.SetFrameSize(newSize);
        }

        #region Disposing
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the table and the scroll view only on an explicit dispose, not during
                // finalization.
                m_disposables.Dispose();    
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
