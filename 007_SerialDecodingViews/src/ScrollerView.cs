/*
 * Lays out a grid of item views inside a clipped content view and pages through it horizontally,
 * column by column, using a scroller placed between decrement and increment buttons. SetItems
 * keeps one view per item, created through the view locator. TotalItemCount, frame resizes and
 * ResizeViewport recompute knob sizes and paging. Each scroll input this class handles (a scroller
 * drag, the wheel or a button) ends in OnScrollerActivated, which turns the scroller value into a
 * first visible item index and a sub-column pixel offset that is applied to the content's left
 * constraint. Listeners learn positions through the scroll events and the grid size through
 * PagingChanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    public class ScrollerView<T> : NSView where T : ViewModelBase
    {
        /// <summary>
        /// contentView holds the item views. It is moved inside clipView by changing the constants
        /// of contentLeftConstraint and contentTopConstraint rather than by native scrolling.
        /// </summary>
        private readonly NSView contentView;
        private readonly NSView clipView;
        private ThemedScroller horizontalScroller;
        private ThemedScroller verticalScroller;
        private ThemedButton3 incrementButton;
        private ThemedButton3 decrementButton;
        /// <summary>
        /// OnScrollerActivated sets their constants to the negated pixel offsets, so a larger
        /// magnitude shifts the content further left or up.
        /// </summary>
        private readonly NSLayoutConstraint contentLeftConstraint;
        private readonly NSLayoutConstraint contentTopConstraint;
        /// <summary>
        /// This is set to zero when all columns fit. RowsPerColumn subtracts this constant, so
        /// collapsing the bar can add a row.
        /// </summary>
        private readonly NSLayoutConstraint buttonBarHeightConstraint;
        private readonly NSLayoutConstraint verticalScrollerWidthConstraint;
        private readonly int scrollerSize;
        /// <summary>
        /// These cache the values last sent through PagingChanged. Both start at 0 and WholeColumns
        /// + 2 is at least 2, so the first UpdatePaging call always raises the event.
        /// </summary>
        private int lastColumnCount;
        private int lastRowCount;
        private int totalItemCount;
        private int scrollPosition;
        private int scrollOffset;
        /// <summary>
        /// Maps each shown item to its view. SetItems diffs against these keys, so T's equality
        /// decides whether an item keeps its view.
        /// </summary>
        private readonly Dictionary<T, PinnedConstraintView> itemViews;
        private readonly IViewLocator viewLocator;
        /// <summary>
        /// Owns the views built in the constructor and in CreateButtonBar, and disposes them
        /// together in Dispose.
        /// </summary>
        private readonly CompositeDisposable disposables;

        /// <summary>
        /// The fractional number of item widths that fit in the frame, never below 1. For example,
        /// width 450 with ViewWidth 100 gives 4.5. The inner Max keeps a zero ViewWidth from
        /// dividing by zero.
        /// </summary>
        private double VisibleColumns { get { return Math.Max(1.0, (double)(FrameWidth / (nfloat)Math.Max(1, ViewWidth))); } }
        private double VisibleRows { get { return Math.Max(1.0, (double)(FrameHeight / (nfloat)Math.Max(1, ViewHeight))); } }
        /// <summary>
        /// The integer counterpart of VisibleColumns: 450 / 100 gives 4 whole columns, and a frame
        /// narrower than one item gives 0.
        /// </summary>
        private int WholeColumns { get { return Math.Max(0, (int)FrameWidth / Math.Max(1, ViewWidth)); } }
        /// <summary>
        /// The number of rows that fit above the button bar, at least 1. For example, height 330
        /// with a 30-point bar and ViewHeight 100 gives 3.
        /// </summary>
        private int RowsPerColumn { get { return Math.Max(1, (int)(FrameHeight - buttonBarHeightConstraint.Constant) / Math.Max(1, ViewHeight)); } }
        /// <summary>
        /// The limit on item views: the visible columns plus extra columns given by the table
        /// constant, multiplied by the visible rows.
        /// </summary>
        private int MaxItemViews { get { return (int)((VisibleColumns + ConstantTable.d(8)) * VisibleRows); } }

        /// <summary>
        /// Raised by UpdatePaging with the column count (whole columns plus two) and the rows per
        /// column.
        /// </summary>
        public event Action<int, int> PagingChanged;

        public event Action<int> VerticalScrollChanged;

        public event Action<int> HorizontalScrollChanged;

        /// <summary>
        /// The index of the first item in the leftmost visible column. The setter raises
        /// VerticalScrollChanged only when the value actually changes.
        /// </summary>
        public int ScrollPosition
        {
            get { return scrollPosition; }
            set
            {
                if (scrollPosition == value) return;
                scrollPosition = value;
                Action<int> invoker = VerticalScrollChanged;
                invoker?.Invoke(scrollPosition);
            }
        }

        /// <summary>
        /// Derived from the vertical scroller's row times RowsPerColumn. The setter raises
        /// HorizontalScrollChanged only on change.
        /// </summary>
        public int ScrollOffset
        {
            get { return scrollOffset; }
            set
            {
                if (scrollOffset == value) return;
                scrollOffset = value;
                Action<int> invoker = HorizontalScrollChanged;
                invoker?.Invoke(scrollOffset);
            }
        }

        public nfloat FrameWidth => Frame.Width;
        public nfloat FrameHeight => Frame.Height;

        /// <summary>
        /// The size of one item cell in points. It is the divisor in all the column, row and
        /// pixel-offset math.
        /// </summary>
        public int ViewWidth { get; private set; }
        public int ViewHeight { get; private set; }

        /// <summary>
        /// The setter always reruns UpdateScrollers, even for an unchanged value, which also
        /// reapplies the scroll offset.
        /// </summary>
        public int TotalItemCount
        {
            get { return totalItemCount; }
            set
            {
                totalItemCount = value;
                UpdateScrollers();
            }
        }

        /// <summary>
        /// Builds the view tree: clipView holding contentView, a vertical scroller on the right and
        /// a button bar along the bottom. CreateButtonBar must run before buttonBarHeightConstraint
        /// is created, because that constraint refers to the bar, and before anything reads
        /// horizontalScroller or the buttons.
        /// </summary>
        public ScrollerView(int viewWidth, int viewHeight)
        {
            scrollerSize = ConstantTable.a(19);
            itemViews = new Dictionary<T, PinnedConstraintView>();
            // Item views are later resolved by model type through this locator.
            viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
            disposables = new CompositeDisposable();
            TranslatesAutoresizingMaskIntoConstraints = false;

            ViewWidth = viewWidth;
            ViewHeight = viewHeight;

            contentView = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            disposables.Add(contentView);
            clipView = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            disposables.Add(clipView);
            // contentView is pinned to clipView's left and top by adjustable constraints and must
            // be at least as large as clipView to the right and bottom, so it can extend past the
            // visible area.
            clipView.AddSubview(contentView);

            // UpdateScrollers hides this scroller and gives it zero width, but it stays wired to
            // OnScrollerActivated and is read there for the row offset.
            verticalScroller = new ThemedScroller(new CGRect(ConstantTable.c(12), ConstantTable.c(12), (float)scrollerSize, ConstantTable.c(67)))
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                KnobProportion = (nfloat)ConstantTable.c(34),
                DoubleValue = 0,
                Enabled = true,
                PostsBoundsChangedNotifications = true
            };
            disposables.Add(verticalScroller);
            verticalScroller.Activated += OnScrollerActivated;

            NSView buttonBar = CreateButtonBar();
            AddSubview(buttonBar);

            contentLeftConstraint = NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, clipView, NSLayoutAttribute.Left, 1, 0);
            contentTopConstraint = NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, clipView, NSLayoutAttribute.Top, 1, 0);
            // Both constants start at scrollerSize and are rewritten by each UpdateScrollers call.
            buttonBarHeightConstraint = NSLayoutConstraint.Create(buttonBar, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, scrollerSize);
            verticalScrollerWidthConstraint = NSLayoutConstraint.Create(verticalScroller, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, scrollerSize);

            clipView.AddConstraints(new NSLayoutConstraint[]
            {
                contentLeftConstraint,
                contentTopConstraint,
                NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Right, NSLayoutRelation.GreaterThanOrEqual, clipView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Bottom, NSLayoutRelation.GreaterThanOrEqual, clipView, NSLayoutAttribute.Bottom, 1, 0)
            });

            // These views must be subviews of this view before the constraints below, which relate
            // them to it, are added.
            AddSubview(clipView);
            AddSubview(verticalScroller);

            // clipView fills the area left of the vertical scroller and above the button bar. The
            // bar spans the bottom edge up to the scroller's left side.
            AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(clipView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(clipView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(clipView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, verticalScroller, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(clipView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, buttonBar, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(verticalScroller, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(verticalScroller, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(verticalScroller, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                verticalScrollerWidthConstraint,
                NSLayoutConstraint.Create(buttonBar, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(buttonBar, NSLayoutAttribute.Right, NSLayoutRelation.Equal, verticalScroller, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(buttonBar, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                buttonBarHeightConstraint
            });
        }

        /// <summary>
        /// Diffs the new array against the current keys, creating views for new items and removing
        /// views for missing ones. Duplicates in items collapse, since Except yields distinct
        /// elements. Adding runs before removing, so the MaxItemViews check in AddItemViews still
        /// counts views that are about to go.
        /// </summary>
        public void SetItems(T[] items)
        {
            T[] added = items.Except(itemViews.Keys).ToArray();
            T[] removed = itemViews.Keys.Except(items).ToArray();
            AddItemViews(added);
            RemoveItemViews(removed);
            UpdateScrollers();
        }

        /// <summary>
        /// Applies the new cell size to every item view, then reports paging and recomputes the
        /// knobs, since every derived count depends on ViewWidth and ViewHeight.
        /// </summary>
        public void ResizeViewport(int viewWidth, int viewHeight)
        {
            ViewWidth = viewWidth;
            ViewHeight = viewHeight;
            foreach (PinnedConstraintView view in itemViews.Values)
                view.SetInsets(ViewWidth, ViewHeight);
            UpdatePaging();
            UpdateScrollers();
        }

        /// <summary>
        /// Moves the horizontal scroller so the given item's column is in view. Near the end the
        /// value snaps to 1 and near the start to 0; otherwise the column is mapped proportionally,
        /// using VisibleColumns divided by the table constant as the margin. Does nothing until
        /// contentView has a width and ViewWidth is positive, and does not call
        /// OnScrollerActivated.
        /// </summary>
        public void UpdateSlider(int index)
        {
            CGRect frame = contentView.Frame;
            if (frame.Width < 1 || ViewWidth < 1)
                return;
            int columnCount = GetColumnCount();
            int column = GetItemColumn(index);
            if (column > columnCount - VisibleColumns / ConstantTable.d(8))
                horizontalScroller.DoubleValue = 1;
            else if (column < VisibleColumns / ConstantTable.d(8))
                horizontalScroller.DoubleValue = 0;
            else
                horizontalScroller.DoubleValue = (column - (VisibleColumns + 1) / ConstantTable.d(8)) / (columnCount - VisibleColumns);
        }

        /// <summary>
        /// Returns the 1-based column holding the item, after clamping index into
        /// 0..TotalItemCount-1. For example, with 3 rows per column, index 4 becomes 5, and 5 / 3
        /// is 1 with remainder 2, so column 2. With TotalItemCount 0 the clamps yield index 0,
        /// which is column 1.
        /// </summary>
        private int GetItemColumn(int index)
        {
            if (index >= TotalItemCount)
                index = TotalItemCount - 1;
            if (index < 0)
                index = 0;
            index += 1;
            int column = 0;
            if (RowsPerColumn > 0)
            {
                column = index / RowsPerColumn;
                if (index % RowsPerColumn > 0)
                    column += 1;
            }
            return column;
        }

        /// <summary>
        /// The ceiling of TotalItemCount over RowsPerColumn. For example, 7 items in 3 rows need 3
        /// columns, and 0 items give 0.
        /// </summary>
        private int GetColumnCount()
        {
            int columnCount = 0;
            if (RowsPerColumn > 0)
            {
                columnCount = TotalItemCount / RowsPerColumn;
                if (TotalItemCount % RowsPerColumn > 0)
                    columnCount += 1;
            }
            return columnCount;
        }

        /// <summary>
        /// Sets the scroller from the given item's column: the last column or beyond maps to 1,
        /// columns 0 and 1 map to 0, and others map to (column - 1) / (columnCount -
        /// VisibleColumns). For example, column 4 of 10 with 5 visible gives 3 / 5 = 0.6. The
        /// button handlers call OnScrollerActivated afterwards to apply the value.
        /// </summary>
        public void ScrollToPosition(int index)
        {
            CGRect frame = contentView.Frame;
            if (frame.Width < 1 || ViewWidth < 1)
                return;
            int columnCount = GetColumnCount();
            int column = GetItemColumn(index);
            if (column >= columnCount)
                horizontalScroller.DoubleValue = 1;
            else if (column <= 1)
                horizontalScroller.DoubleValue = 0;
            else
                horizontalScroller.DoubleValue = (column - 1) / (columnCount - VisibleColumns);
        }

        /// <summary>
        /// The base call comes first so that Frame already holds the new size when the derived
        /// counts are recomputed.
        /// </summary>
        public override void SetFrameSize(CGSize newSize)
        {
            base.SetFrameSize(newSize);
            UpdatePaging();
            UpdateScrollers();
        }

        /// <summary>
        /// Builds the bottom bar: fixed-width decrement and increment buttons at its ends with the
        /// horizontal scroller stretched between them. It assigns horizontalScroller,
        /// decrementButton and incrementButton, which the rest of the class reads.
        /// </summary>
        private NSView CreateButtonBar()
        {
            ThemeArgs primaryTheme = (ThemeArgs)ConstantTable.a(197);
            ThemeArgs iconTheme = (ThemeArgs)ConstantTable.a(28);
            ThemeArgs accentTheme = (ThemeArgs)ConstantTable.a(198);

            ThemedView bar = new ThemedView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundTheme = (ThemeArgs)ConstantTable.a(197),
                BorderWidth = 0
            };
            disposables.Add(bar);

            horizontalScroller = new SizedControl(new CGRect(ConstantTable.c(12), ConstantTable.c(12), ConstantTable.c(67), (float)scrollerSize), false)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                KnobProportion = (nfloat)ConstantTable.c(34),
                DoubleValue = 0,
                Enabled = true,
                PostsBoundsChangedNotifications = true,
                ControlSize = NSControlSize.Small
            };
            disposables.Add(horizontalScroller);
            bar.AddSubview(horizontalScroller);
            // Shares its handler with the vertical scroller, so both feed one offset computation.
            horizontalScroller.Activated += OnScrollerActivated;

            decrementButton = new ThemedButton3()
            {
                BackgroundTheme = primaryTheme,
                HighlightedBackgroundTheme = accentTheme,
                TextTheme = iconTheme,
                HighlightedTextTheme = iconTheme,
                DisabledBackgroundTheme = primaryTheme,
                BorderWidth = 0,
                Title = "",
                ImageSize = new CGSize(ConstantTable.c(19), ConstantTable.c(19)),
                TranslatesAutoresizingMaskIntoConstraints = false,
                IconName = "IconsImages.Scrollbar_Decrement_alpha_64x64"
            };
            disposables.Add(decrementButton);
            bar.AddSubview(decrementButton);
            decrementButton.Clicked += OnDecrementClicked;

            incrementButton = new ThemedButton3()
            {
                BackgroundTheme = primaryTheme,
                HighlightedBackgroundTheme = accentTheme,
                TextTheme = iconTheme,
                HighlightedTextTheme = iconTheme,
                DisabledBackgroundTheme = primaryTheme,
                BorderWidth = 0,
                Title = "",
                ImageSize = new CGSize(ConstantTable.c(19), ConstantTable.c(19)),
                TranslatesAutoresizingMaskIntoConstraints = false,
                IconName = "IconsImages.Scrollbar_Increment_alpha_64x64"
            };
            disposables.Add(incrementButton);
            bar.AddSubview(incrementButton);
            incrementButton.Clicked += OnIncrementClicked;

            bar.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(decrementButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(decrementButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(decrementButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(decrementButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(24)),
                NSLayoutConstraint.Create(incrementButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(incrementButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(incrementButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(incrementButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(24)),
                NSLayoutConstraint.Create(horizontalScroller, NSLayoutAttribute.Left, NSLayoutRelation.Equal, decrementButton, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(horizontalScroller, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(horizontalScroller, NSLayoutAttribute.Right, NSLayoutRelation.Equal, incrementButton, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(horizontalScroller, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Top, 1, 0)
            });
            return bar;
        }

        /// <summary>
        /// Jumps back one page minus a column. For example, at position 30 with 3 rows and 5 whole
        /// columns the target is 30 - 12 = 18, which GetItemColumn places in column 7. After the
        /// recompute, the left offset is forced to 0 so the view starts on a column boundary.
        /// </summary>
        private void OnDecrementClicked(object sender, EventArgs e)
        {
            ScrollToPosition(ScrollPosition - RowsPerColumn * (WholeColumns - 1));
            OnScrollerActivated(null, null);
            contentLeftConstraint.Constant = 0;
        }

        /// <summary>
        /// Advances by one page of whole columns. For example, from position 30 with 3 rows and 5
        /// whole columns the target is item 45.
        /// </summary>
        private void OnIncrementClicked(object sender, EventArgs e)
        {
            ScrollToPosition(ScrollPosition + RowsPerColumn * WholeColumns);
            OnScrollerActivated(null, null);
        }

        /// <summary>
        /// Creates and pins a view for each item. The limit is tested once before the loop, so a
        /// call that starts below MaxItemViews adds the whole batch and one that starts at or above
        /// it adds none. Items whose located view isn't a PinnedConstraintView are skipped and stay
        /// out of itemViews, so a later SetItems treats them as new again.
        /// </summary>
        private void AddItemViews(T[] items)
        {
            if (itemViews.Count >= MaxItemViews)
                return;
            foreach (T item in items)
            {
                PinnedConstraintView view = viewLocator.CreateView(item.GetType(), new object[] { item }) as PinnedConstraintView;
                if (view == null)
                    continue;
                contentView.AddSubview(view);
                // The first two constraints keep the view inside contentView's top-left corner.
                // The view's own left and top constraints place it in its cell.
                contentView.AddConstraints(new NSLayoutConstraint[]
                {
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, contentView, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, contentView, NSLayoutAttribute.Top, 1, 0),
                    view.LeftConstraint,
                    view.TopConstraint
                });
                // This runs after the view is in contentView and constrained, so it receives the
                // current cell size.
                view.SetInsets(ViewWidth, ViewHeight);
                itemViews.Add(item, view);
            }
        }

        /// <summary>
        /// Items without a view are skipped. Found views are dropped from the map, detached and
        /// disposed.
        /// </summary>
        private void RemoveItemViews(T[] items)
        {
            foreach (T item in items)
            {
                PinnedConstraintView view;
                if (!itemViews.TryGetValue(item, out view))
                    continue;
                itemViews.Remove(item);
                view.RemoveFromSuperview();
                view.Dispose();
            }
        }

        /// <summary>
        /// Sizes each knob to the share of the grid that is visible, then reapplies the offset. For
        /// example, 30 items in 3 rows give 10 columns, and with 5 visible columns the knob is 0.5.
        /// With no items, columnCount is 0, the ratio is infinite and the knob clamps to 1.
        /// </summary>
        private void UpdateScrollers()
        {
            double columnCount = Math.Ceiling((double)TotalItemCount / (double)RowsPerColumn);
            double rowCount = Math.Ceiling((double)TotalItemCount / (double)WholeColumns);
            double horizontalRatio = VisibleColumns / columnCount;
            double verticalRatio = VisibleRows / rowCount;
            nfloat horizontalKnob = (nfloat)Math.Min(1.0, horizontalRatio);
            nfloat verticalKnob = (nfloat)Math.Min(1.0, verticalRatio);
            horizontalScroller.KnobProportion = horizontalKnob;
            verticalScroller.KnobProportion = verticalKnob;
            // When every column fits, the horizontal scroller is hidden and the bar collapses to
            // zero height.
            horizontalScroller.Hidden = horizontalKnob >= 1;
            // The vertical scroller is always hidden and zero width here, so only horizontal
            // paging is visible.
            verticalScroller.Hidden = true;
            buttonBarHeightConstraint.Constant = horizontalKnob >= 1 ? 0 : scrollerSize;
            verticalScrollerWidthConstraint.Constant = 0;
            OnScrollerActivated(null, null);
        }

        /// <summary>
        /// Converts the scroller values into the first visible item and a pixel offset. For
        /// example, value 0.5, knob 0.4 and 10 columns give 0.5 * 0.6 * 10 = 3.0, so with 3 rows
        /// ScrollPosition is 9 and the left offset is 0 * ViewWidth + 1 = 1. The buttons are
        /// disabled at the matching end of the range.
        /// </summary>
        private void OnScrollerActivated(object sender, EventArgs e)
        {
            double column = horizontalScroller.DoubleValue * (double)(1 - horizontalScroller.KnobProportion) * Math.Ceiling(TotalItemCount / Math.Max(1.0, (double)RowsPerColumn));
            // This is integer division: TotalItemCount and Max(1, WholeColumns) are both ints, so
            // the quotient truncates before it is scaled.
            double row = verticalScroller.DoubleValue * (TotalItemCount / Math.Max(1, WholeColumns));
            // Only the fractional part of the column moves the content, while the whole part goes
            // into ScrollPosition.
            int offsetX = (int)(column % 1.0 * ViewWidth) + 1;
            int offsetY = (int)(row % 1.0 * ViewHeight);
            contentLeftConstraint.Constant = -offsetX;
            contentTopConstraint.Constant = -offsetY;
            ScrollPosition = (int)column * RowsPerColumn;
            ScrollOffset = (int)row * RowsPerColumn;
            decrementButton.Enabled = horizontalScroller.DoubleValue != 0;
            incrementButton.Enabled = horizontalScroller.DoubleValue != 1;
        }

        /// <summary>
        /// Reports the grid as WholeColumns + 2 columns by RowsPerColumn rows whenever either value
        /// differs from the last report.
        /// </summary>
        private void UpdatePaging()
        {
            if (WholeColumns + 2 == lastColumnCount && RowsPerColumn == lastRowCount)
                return;
            lastColumnCount = WholeColumns + 2;
            lastRowCount = RowsPerColumn;
            Action<int, int> invoker = PagingChanged;
            invoker?.Invoke(lastColumnCount, lastRowCount);
        }

        /// <summary>
        /// Moves the horizontal scroller one column per wheel event. The step is 1 over the number
        /// of columns that don't fit; for example, 10 columns with 5 visible gives 0.2. A positive
        /// vertical delta moves right, and anything else moves left.
        /// </summary>
        public override void ScrollWheel(NSEvent theEvent)
        {
            double step = 1.0 / (Math.Ceiling((double)TotalItemCount / (double)RowsPerColumn) - VisibleColumns);
            if (theEvent.ScrollingDeltaY > 0)
                horizontalScroller.DoubleValue += step;
            else
                horizontalScroller.DoubleValue -= step;
            OnScrollerActivated(null, null);
        }

        /// <summary>
        /// Detaches and disposes each view in contentView, unhooks the four handlers, then disposes
        /// the owned views before calling the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                while (contentView.Subviews.Length != 0)
                {
                    NSView subview = contentView.Subviews[0];
                    subview.RemoveFromSuperview();
                    subview.Dispose();
                }
                horizontalScroller.Activated -= OnScrollerActivated;
                decrementButton.Clicked -= OnDecrementClicked;
                incrementButton.Clicked -= OnIncrementClicked;
                verticalScroller.Activated -= OnScrollerActivated;
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
