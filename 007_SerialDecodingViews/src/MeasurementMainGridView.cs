/*
 * Builds a macOS view that shows the view model's Measurements collection as a table in a
 * vertically scrolling area. Beside the table sits a panel with a lozenge-style picker grid and a
 * reset-all button, and a horizontal stack view with Auto Layout constraints arranges the two. The
 * constructor builds the controls in a fixed order, because each step uses controls made by the
 * step before it. Later, view model flag changes, scroll view width changes, table reloads and
 * frame resizes all feed two routines. One recomputes the table's row height, column width and
 * column count and reloads it. The other works out a desired height and sends the view model a
 * size-ratio request.
 */
namespace SerialDecodingViews
{
    using AppKit;
    using CoreGraphics;
    using Foundation;
    using Velbebex.Helpers.Measurements;
    using Velbebex.Interop.MacOSX;
    using Velbebex.MVVM;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.Cocoa;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.ViewLocation;
    using Velbebex.ViewModels.Measurements;
    using System;
    using System.Reactive.Disposables;

    public class MeasurementMainGridView : NSView
    {
        /// <summary>
        /// Supplied at construction and never replaced; it is the source of Measurements, the
        /// size-mode flags, the lozenge styles and both commands used here.
        /// </summary>
        private readonly MeasurementMainGridViewModel measurementMainGridViewModel;
        /// <summary>
        /// Collects every created control, command binding, localization binding and property
        /// subscription, so HandleDispose can release them with one call.
        /// </summary>
        private readonly CompositeDisposable compositeDisposable;
        private IViewLocator locator;
        /// <summary>
        /// Resolved from the IoC container by the field initializer, before the constructor body
        /// runs, so it is ready when the first style change arrives.
        /// </summary>
        private ISynchronizer synchronizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<ISynchronizer>();
        /// <summary>
        /// Last width reported by the scroll view's FrameSizeChanged event; it stays zero until
        /// that event first fires, and GetColumnCount divides it into columns.
        /// </summary>
        private int _width;
        /// <summary>
        /// Cleared in SetFrameSize once the frame is taller than the threshold.
        /// </summary>
        private bool _isCollapsed;
        /// <summary>
        /// Set once HandleResizeGrid has sent its first size request; until then SetFrameSize does
        /// not trigger a resize through its later branch.
        /// </summary>
        private bool _isExpanded;
        /// <summary>
        /// Last height value sent in a size request, used to skip repeated requests with the same
        /// value.
        /// </summary>
        private double _scrollViewHeight;
        private NSStackView stackView;
        private ThemedScrollView scrollViewControl;
        private ThemedButton3 resetButtonControl;
        private ThemedView resetAreaControlView;
        private CollectionGridView<MeasurementMainGridViewModel> lozengeStyleGridView;
        private DataTableView<MeasurementLozengeViewModel> collectionViewControl;

        public MeasurementMainGridView(MeasurementMainGridViewModel measurementMainGridViewModel)
        {
            this.measurementMainGridViewModel = measurementMainGridViewModel;
            this.compositeDisposable = new CompositeDisposable();

            // Controls must exist before the bindings run, because
            // HandleViewModelPropertiesBindings subscribes to the scroll view and reads the
            // table's row count.
            this.HandleLoaded();
            this.HandleViewModelPropertiesBindings();
        }

        #region <Loaded...>

        private void HandleLoaded()
        {
            this.HandleDataContext();
            ViewLayoutHelpers.LayoutSubviewsRecursively(this);
        }

        private void HandleDataContext()
        {
            // Order matters: the stack view must exist before the next two steps add arranged
            // subviews to it, and the constraints and row sizing need all the controls.
            this.HandleConstraints();
            this.HandleGridView();
            this.HandleResetArea();
            this.HandleApplyLayout();
            this.HandleResizeGridRows();
        }

        #endregion </Loaded...>

        #region <SetControlPropertiesBindings...>

        private void HandleConstraints()
        {
            // Horizontal with top alignment, so the scroll area comes first and the reset panel
            // second, and both line up at the top.
            this.stackView = new ThemedStackView()
            {
                Orientation = NSUserInterfaceLayoutOrientation.Horizontal,
                Distribution = NSStackViewDistribution.Fill,
                Spacing = 5,
                Alignment = NSLayoutAttribute.Top
            };

            this.compositeDisposable.Add(this.stackView);

            this.AddSubview(this.stackView);
        }

        private void HandleGridView()
        {
            this.scrollViewControl = new ThemedScrollView()
            {
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                AutohidesScrollers = true,
            };

            this.compositeDisposable.Add(this.scrollViewControl);

            // Column autoresizing is off so the fixed column width set in HandleResizeGridRows is
            // kept.
            this.collectionViewControl = new DataTableView<MeasurementLozengeViewModel>(this.measurementMainGridViewModel.Measurements, null, false)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None,
                IntercellSpacing = new CGSize(ConstantTable.c(51), ConstantTable.c(7)),
            };

            // A reload can change the row count, and the desired height depends on the row count,
            // so each reload re-runs HandleResizeGrid.
            this.collectionViewControl.DataReloaded += this.GridSizeChanged;

            this.compositeDisposable.Add(this.collectionViewControl);

            // The horizontal scroller is disabled, so the columns have to fit the visible width,
            // which GetColumnCount ensures.
            this.scrollViewControl.DocumentView = this.collectionViewControl;

            this.stackView.AddArrangedSubview(this.scrollViewControl);
        }

        private void HandleResetArea()
        {
            this.resetAreaControlView = new ThemedView();

            this.compositeDisposable.Add(this.resetAreaControlView);

            this.stackView.AddArrangedSubview(this.resetAreaControlView);

            this.lozengeStyleGridView = this.CreateLozengeStyleGridView();

            this.compositeDisposable.Add(this.lozengeStyleGridView);

            this.resetAreaControlView.AddSubview(this.lozengeStyleGridView);

            this.compositeDisposable.Add(this.lozengeStyleGridView);

            this.resetButtonControl = new ThemedButton3()
            {
                ImagePosition = NSCellImagePosition.ImageLeading,
                IconName = "CommonTerms.ResetAll.Image",
                ImageSize = new CGSize(ConstantTable.c(61), ConstantTable.c(61)),
                Font = AppFonts.SystemFontLarge
            };

            this.compositeDisposable.Add(this.resetButtonControl);

            this.resetButtonControl.Alignment = NSTextAlignment.Center;

            // Set here for the first display; HandleResetAreaVisibility reapplies it after each
            // lozenge style change.
            this.resetButtonControl.Hidden = this.measurementMainGridViewModel.ResetStatisticsButtonRequired == false;

            this.resetAreaControlView.AddSubview(this.resetButtonControl);

            this.compositeDisposable.Add(this.resetButtonControl.Localize(() => this.resetButtonControl.Title, "Measurements.ResetAll"));

            // Clicking runs ResetAllMeasurementStatisticsCommand; the binding is released along
            // with the view.
            this.compositeDisposable.Add(CommandBindingExtensions.BindCommand(this.resetButtonControl, this.measurementMainGridViewModel.ResetAllMeasurementStatisticsCommand));
        }

        #endregion </SetControlPropertiesBindings...>

        #region <ApplyLayout...>

        private void HandleApplyLayout()
        {
            // Inside the panel, the picker is pinned 8 points below the top and the button 8
            // points above the bottom, both 30 points high, flush left and inset 8 points on the
            // right.
            this.resetAreaControlView.AddConstraints(new NSLayoutConstraint[] { NSLayoutConstraint.Create(this.lozengeStyleGridView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.resetAreaControlView, NSLayoutAttribute.Top, 1f, 8f),
                NSLayoutConstraint.Create(this.lozengeStyleGridView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.resetAreaControlView, NSLayoutAttribute.Right, 1f, -8f),
                NSLayoutConstraint.Create(this.lozengeStyleGridView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.resetAreaControlView, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(this.lozengeStyleGridView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 30f),
                NSLayoutConstraint.Create(this.lozengeStyleGridView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ConstantTable.a(158)),
                NSLayoutConstraint.Create(this.resetButtonControl, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.resetAreaControlView, NSLayoutAttribute.Bottom, 1f, -8f),
                NSLayoutConstraint.Create(this.resetButtonControl, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 30f),
                NSLayoutConstraint.Create(this.resetButtonControl, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.resetAreaControlView, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(this.resetButtonControl, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.resetAreaControlView, NSLayoutAttribute.Right, 1f, -8f)});

            // The stack view fills this view except for a 24-point gap at the top.
            this.AddConstraints(new NSLayoutConstraint[] { NSLayoutConstraint.Create(this.stackView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f),
                NSLayoutConstraint.Create(this.stackView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 24f),
                NSLayoutConstraint.Create(this.stackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(this.stackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f)});

            this.lozengeStyleGridView.AddConstraint(NSLayoutConstraint.Create(this.lozengeStyleGridView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ConstantTable.a(158)));

            this.lozengeStyleGridView.AddConstraint(NSLayoutConstraint.Create(this.lozengeStyleGridView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 30f));
        }

        #endregion </ApplyLayout...>

        #region <ViewModelPropertiesBindings...>

        private void HandleViewModelPropertiesBindings()
        {
            // Each size-mode flag routes through HandleSizeChanged, which ignores the new value
            // and re-reads all flags in HandleResizeGrid.
            this.compositeDisposable.Add(this.measurementMainGridViewModel.AttachMethodUp(() => this.measurementMainGridViewModel.IsLarge, this.HandleSizeChanged));
            this.compositeDisposable.Add(this.measurementMainGridViewModel.AttachMethodUp(() => this.measurementMainGridViewModel.IsCompact, this.HandleSizeChanged));
            this.compositeDisposable.Add(this.measurementMainGridViewModel.AttachMethodUp(() => this.measurementMainGridViewModel.IsDetailed, this.HandleSizeChanged));
            // Style changes can affect lozenge dimensions and the reset button's visibility.
            this.compositeDisposable.Add(this.measurementMainGridViewModel.AttachMethodUp(() => this.measurementMainGridViewModel.CurrentLozengeStyle, this.HandleLozengeStyleChanged));

            // Each width change stores the new width and recomputes the column count.
            this.scrollViewControl.FrameSizeChanged += this.HandleWidthChange;

            // Sends the first size request, now that HandleResizeGridRows has loaded the table and
            // its row count.
            this.HandleResizeGrid();
        }

        private void HandleSizeChanged(bool value)
        {
            this.HandleResizeGrid();
        }

        #endregion </ViewModelPropertiesBindings...>

        public override void SetFrameSize(CGSize newSize)
        {
            base.SetFrameSize(newSize);

            // The threshold is a table constant; crossing it while collapsed forces a recompute.
            var isTall = newSize.Height > ConstantTable.a(24);

            if (isTall && this._isCollapsed)
            {
                this._isCollapsed = false;

                this.HandleResizeGrid();
            }

            // Before the first size request has been sent, only the collapsed branch above can
            // resize.
            if (this._isExpanded == false)
            {
                return;
            }

            // If the frame already has the last requested height, the request has been met and no
            // new request is needed.
            if (this._scrollViewHeight == (double)this.Frame.Height)
            {
                return;
            }

            // Hidden views skip the recompute; it resumes on the next frame change after the view
            // is shown.
            if (this.Hidden == false)
            {
                this.HandleResizeGrid();
            }
        }

        private void HandleWidthChange(CGSize size)
        {
            this.HandleReResizeColumns((int)size.Width);
        }

        /// <summary>
        /// Chooses a height value, held in columnWidth, from the size mode and row count, then asks
        /// the view model to scale by that value over the current frame height.
        /// </summary>
        private void HandleResizeGrid()
        {
            var rowCount = this.GetRowCount();

            double columnWidth;

            // Compact uses three constants, for one row, two rows and more than two rows; Detailed
            // uses two, split at two rows; Large uses one, whatever the row count; with no mode
            // set nothing is requested.
            if (this.measurementMainGridViewModel.IsCompact)
            {
                if (rowCount == 1)
                {
                    columnWidth = ConstantTable.d(20);
                }
                else
                {
                    columnWidth = rowCount > 2 ? ConstantTable.a(160) : ConstantTable.a(155);
                }
            }
            else
                if (this.measurementMainGridViewModel.IsDetailed)
            {
                columnWidth = rowCount >= 2 ? ConstantTable.a(160) : ConstantTable.a(155);
            }
            else
                if (this.measurementMainGridViewModel.IsLarge)
            {
                columnWidth = ConstantTable.d(21);
            }
            else
            {
                return;
            }

            // The same extra constant is added in every mode.
            columnWidth += ConstantTable.d(22);

            // Skips a frame with no usable height (24 points or less, the size of the top gap) and
            // a value that has already been requested, which stops reloads from sending the same
            // request again.
            if (this.Frame.Height == 0 || this.Frame.Height <= 24 || this._scrollViewHeight.Equals(columnWidth))
            {
                return;
            }

            this._isExpanded = true;

            this._scrollViewHeight = columnWidth;

            // For example, a value of 200 with a 400-point frame gives 0.5; the view model decides
            // how to apply it.
            var sizeRatio = columnWidth / (double)this.Frame.Height;

            this.measurementMainGridViewModel.SizeRatioChangeRequest.Execute(sizeRatio);
        }

        /// <summary>
        /// Row height and column width both come from MeasurementLozengeView for the current
        /// ValueLozengeStyle, so a style change resizes every cell before the reload.
        /// </summary>
        private void HandleResizeGridRows()
        {
            this.collectionViewControl.RowHeight = (nfloat)MeasurementLozengeView.GetBorderHeight(this.measurementMainGridViewModel.ValueLozengeStyle);

            var columnWidth = MeasurementLozengeView.GetBorderWidth(this.measurementMainGridViewModel.ValueLozengeStyle);

            this.collectionViewControl.ColumnWidth = (nfloat)columnWidth;

            this.collectionViewControl.TargetColumnCount = this.GetColumnCount(columnWidth);

            this.collectionViewControl.ReloadData();
        }

        private void HandleReResizeColumns(int width)
        {
            // The width is stored first because GetColumnCount reads the field and not a
            // parameter.
            this._width = width;

            this.HandleResizeGridRows();
        }

        /// <summary>
        /// Integer division: with 500 points left after subtracting the constant and 120-point
        /// columns, 500 / 120 gives 4 columns.
        /// </summary>
        private int GetColumnCount(int columnWidth)
        {
            // Guards against dividing by zero when the style reports no width.
            if (columnWidth == 0)
            {
                return 1;
            }

            var columnCount = (this._width - ConstantTable.a(14)) / columnWidth;

            // A width narrower than one column still shows one column.
            if (columnCount == 0)
            {
                return 1;
            }

            return columnCount;
        }

        private int GetRowCount()
        {
            return (int)this.collectionViewControl.RowCount;
        }

        private CollectionGridView<MeasurementMainGridViewModel> CreateLozengeStyleGridView()
        {
            // Two-way binding of CurrentLozengeStyle, with AvailableLozengeStyleCollection as the
            // items and the converter mapping each style to an image, so picking a cell writes the
            // style back and fires HandleLozengeStyleChanged.
            var gridView = new CollectionGridView<MeasurementMainGridViewModel>(
                this.measurementMainGridViewModel,
                vm => vm.CurrentLozengeStyle,
                vm => vm.AvailableLozengeStyleCollection,
                null,
                MeasurementsLocalisations.LozengeStyleToImageIdConverter,
                BindingMode.TwoWay,
                true,
                3,
                null,
                26,
                ConstantTable.a(20));

            gridView.CellSpacing = 30;

            this.compositeDisposable.Add(gridView);

            return gridView;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Event handlers are detached before the controls are disposed, so no handler runs
                // against a disposed control.
                this.scrollViewControl.FrameSizeChanged -= this.HandleWidthChange;

                this.collectionViewControl.DataReloaded -= this.GridSizeChanged;

                this.HandleDispose();
            }

            base.Dispose(disposing);
        }

        private void HandleDispose()
        {
            // Removes this view's own constraints, then releases every control and subscription
            // collected during construction.
            this.RemoveConstraints(this.Constraints);

            this.compositeDisposable.Dispose();
        }

        private void GridSizeChanged(object sender, EventArgs e)
        {
            this.HandleResizeGrid();
        }

        private void HandleLozengeStyleChanged(string lozengeStyle)
        {
            // Property notifications may arrive off the main thread, and AppKit views must be
            // changed on it.
            this.synchronizer.InvokeOnMainThread(this.HandleResetAreaVisibility);
        }

        private void HandleResetAreaVisibility()
        {
            // A new style changes cell dimensions and may change whether the reset button is
            // needed.
            this.HandleResizeGridRows();
            this.resetButtonControl.Hidden = this.measurementMainGridViewModel.ResetStatisticsButtonRequired == false;
        }
    }
}
