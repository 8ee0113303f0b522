/*
 * Builds a macOS view that shows a serial-decoding table. The layout has a toolbar row of child
 * views that the view locator creates from the table view model's sub-view-models, a filter or
 * spacer view under the toolbar, and a bordered scroll view holding an NSTableView. The table's
 * data source and delegate come from a table backend looked up by the view model's MemberId. Table
 * columns follow the view model's Columns collection, and font-size changes rescale the column
 * widths and the row height. When the view gets narrower than the toolbar needs, the toolbar
 * collapses in two steps: buttons first enter compact mode, then the contents view is hidden. A
 * width history undoes these steps in reverse order as the view widens again. Event hooks,
 * subscriptions and child views are collected in two CompositeDisposables and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.SerialDecoding.Table;
using Foundation;
using Velbebex.MVVM.Base;

namespace SerialDecodingViews
{
    public class SerialDecodingTableView : ThemedView
    {
        private readonly SerialDecodingTableViewModel _serialDecodingTableViewModel;
        /// <summary>
        /// Field initializers run before the constructor body, so both IoC lookups are done by the
        /// time the constructor asks for the backend.
        /// </summary>
        private readonly ITableBackendStore _tableBackendStore = VelbebexIoC.Default.Resolve<ITableBackendStore>("VelbebexIoC.DefaultInstanceName");
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Works as a stack of toolbar fitting widths, with one entry pushed for each collapse
        /// step; the top entry is the width the toolbar frame must exceed before that step is
        /// undone.
        /// </summary>
        private readonly IList<int> _widthHistory = new List<int>();
        /// <summary>
        /// Holds theme and font-size subscriptions, event unhooks and the child views, all released
        /// together in Dispose.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        /// <summary>
        /// Kept apart from _disposable and holds only the per-column Enabled bindings made in
        /// CreateColumn.
        /// </summary>
        private readonly CompositeDisposable _boundTableColumnDisposable = new CompositeDisposable();

        /// <summary>
        /// Static, so one synchronizer is shared by every instance; it is used to move column,
        /// color and reload work onto the main thread.
        /// </summary>
        private static readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");

        private MacTableBackend _tableBackend;

        private ThemedScrollView _scrollView;
        private NSView _tableContainerView;
        private ResizableView _toolbarView;
        private NSView _contentsView;
        private NSTableView _tableView;
        private SerialTableDelegate _delegate;
        /// <summary>
        /// The point size last applied to the table; TableFontSizeChanged divides the new size by
        /// it to get a relative scale factor.
        /// </summary>
        private int _previousTableFontSize;

        /// <summary>
        /// The two collapse stages: _isCompact is set by the first narrowing step and
        /// _isContentsHidden by the second, and widening clears them in the reverse order.
        /// </summary>
        private bool _isCompact;
        private bool _isContentsHidden;

        /// <summary>
        /// Two alternative width constraints for _contentsView, with 0 width used while it is
        /// hidden; UpdateTableWidth swaps them so that only one is installed at a time.
        /// </summary>
        private NSLayoutConstraint _contentsVisibleConstraint;
        private NSLayoutConstraint _contentsHiddenConstraint;

        public SerialDecodingTableView(SerialDecodingTableViewModel serialDecodingTableViewModel)
        {
            _serialDecodingTableViewModel = serialDecodingTableViewModel;

            // The font size is worked out before the delegate is built, because the delegate
            // receives it as its starting size.
            _previousTableFontSize = GetFontSize(_serialDecodingTableViewModel.TableFontSize);
            _tableBackend = _tableBackendStore.GetOrCreateTableBackend(_serialDecodingTableViewModel.MemberId) as MacTableBackend;
            _delegate = new SerialTableDelegate(_tableBackend, _previousTableFontSize, _serialDecodingTableViewModel);

            // CreateSubViews must run before SetupBinding, since SetupBinding adds columns to
            // _tableView, which CreateSubViews creates.
            CreateSubViews();
            SetupBinding();

            // Called last, once the table, its columns and the font-size binding are all in place.
            _serialDecodingTableViewModel.Invalidate();
        }

        private void CreateSubViews()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            BackgroundTheme = ThemeArgs.TableBackground;

            // The backend's TableWrapper supplies the rows, and the delegate gets the backend, the
            // font size and the view model.
            _tableView = new SerialTableView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                DataSource = (INSTableViewDataSource)_tableBackend.TableWrapper,
                Delegate = _delegate,
                GridColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ViewBorder),
                GridStyleMask = NSTableViewGridStyle.SolidVerticalLine | NSTableViewGridStyle.SolidHorizontalLine
            };

            // Gives the backend a reference to the table view; the double-click handler attached
            // next is also the backend's.
            _tableBackend.AttachTableView(_tableView);
            _tableView.DoubleClick += _tableBackend.HandleRowDoubleClick;

            // Registers the matching unhook so the backend's handler is detached when this view is
            // disposed.
            _disposable.Add(Disposable.Create(() => _tableView.DoubleClick -= _tableBackend.HandleRowDoubleClick));

            _tableView.HeaderView.Hidden = false;
            _tableView.HeaderView.WantsLayer = true;
            _tableView.HeaderView.Layer.BackgroundColor = ThemeColorExtensions.ToCGColor(ThemeArgs.TableHeaderColor);

            // Base row height for the starting font size; TableFontSizeChanged multiplies it in
            // place, so later values are relative to this one.
            _tableView.RowHeight = 30;
            _tableView.AllowsMultipleSelection = false;
            _tableView.AccessibilitySortDirection = NSAccessibilitySortDirection.Unknown;

            _scrollView = new ThemedScrollView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                HasVerticalScroller = true,
                HasHorizontalScroller = true,
                AutohidesScrollers = true,
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable
            };

            _scrollView.DocumentView = _tableView;
            // The scroll view goes into _disposable so it is released together with this view.
            _disposable.Add(_scrollView);

            NSView toolbarView = CreateToolbarView();
            _disposable.Add(toolbarView);

            _tableContainerView = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                WantsLayer = true
            };

            // The 1-point border is drawn by the container's layer, and UpdateColors refreshes its
            // color on theme changes.
            _tableContainerView.Layer.BorderWidth = 1.0f;
            _tableContainerView.Layer.BorderColor = ThemeColorExtensions.ToCGColor(ThemeArgs.ViewBorder);

            _tableContainerView.AddSubview(_scrollView);

            // Pins the scroll view to all four edges of the container with zero inset, so the
            // table fills the bordered area.
            _tableContainerView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _tableContainerView, NSLayoutAttribute.Top, 1, 0.0f),
                NSLayoutConstraint.Create(_scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _tableContainerView, NSLayoutAttribute.Left, 1, 0.0f),
                NSLayoutConstraint.Create(_scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _tableContainerView, NSLayoutAttribute.Right, 1, 0.0f),
                NSLayoutConstraint.Create(_scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _tableContainerView, NSLayoutAttribute.Bottom, 1, 0.0f),
            });

            // Sits between the toolbar and the table container: its top is the toolbar's bottom
            // and its bottom is the container's top.
            NSView filterView = CreateSpacerView();
            _disposable.Add(filterView);

            AddSubview(toolbarView);
            AddSubview(_tableContainerView);
            AddSubview(filterView);

            // The toolbar is placed 22 points from the top with a fixed 22-point height and
            // 4-point side insets. Its right edge is only held at or beyond the right inset, so it
            // can grow wider. The table container spans the width with the same insets and starts
            // at least LeadingInset below the toolbar.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(toolbarView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 22),
                NSLayoutConstraint.Create(toolbarView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 4),
                NSLayoutConstraint.Create(toolbarView, NSLayoutAttribute.Right, NSLayoutRelation.GreaterThanOrEqual, this, NSLayoutAttribute.Right, 1, -4),
                NSLayoutConstraint.Create(toolbarView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

                NSLayoutConstraint.Create(filterView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 4),
                NSLayoutConstraint.Create(filterView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, toolbarView, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(filterView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -4),
                NSLayoutConstraint.Create(filterView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _tableContainerView, NSLayoutAttribute.Top, 1, 0),

                NSLayoutConstraint.Create(_tableContainerView, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, toolbarView, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(_tableContainerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 4),
                NSLayoutConstraint.Create(_tableContainerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -4),
                NSLayoutConstraint.Create(_tableContainerView, NSLayoutAttribute.Bottom, NSLayoutRelation.GreaterThanOrEqual, this, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        /// <summary>
        /// Chains the toolbar children left to right in the order they are added, with an 8-point
        /// gap between neighbours. Each child's right edge must not pass the next child's left
        /// edge, the search view is pinned to the toolbar's right edge, and all children fill the
        /// toolbar's height.
        /// </summary>
        private NSView CreateToolbarView()
        {
            _toolbarView = new ResizableView() { TranslatesAutoresizingMaskIntoConstraints = false };

            NSView serialDecodingExportDataContainerView = CreateSerialDecodingExportDataContainerView();
            NSView lookupView = CreateLookupView();
            NSView serialDecodingFieldsContainerView = CreateSerialDecodingFieldsContainerView();
            NSView fontSizeContainerView = CreateFontSizeContainerView();
            // Kept in a field because UpdateTableWidth hides it and swaps its width constraint.
            _contentsView = CreateContentsView();

            // Visible width is half of ViewSizes.DefaultSize.Width; for a default width of 800
            // this gives 400 points.
            _contentsVisibleConstraint = NSLayoutConstraint.Create(_contentsView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, (nfloat)(ViewSizes.DefaultSize.Width / 2));
            _contentsHiddenConstraint = NSLayoutConstraint.Create(_contentsView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 0.0f);

            NSView filterAddView = CreateFilterAddView();
            NSView searchContainerView = CreateSearchContainerView();

            _toolbarView.AddSubview(serialDecodingExportDataContainerView);
            _toolbarView.AddSubview(lookupView);
            _toolbarView.AddSubview(serialDecodingFieldsContainerView);
            _toolbarView.AddSubview(fontSizeContainerView);
            _toolbarView.AddSubview(_contentsView);
            _toolbarView.AddSubview(filterAddView);
            _toolbarView.AddSubview(searchContainerView);

            _toolbarView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(serialDecodingExportDataContainerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(serialDecodingExportDataContainerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(serialDecodingExportDataContainerView, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, lookupView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(serialDecodingExportDataContainerView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Bottom, 1, 0),

                NSLayoutConstraint.Create(lookupView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(lookupView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, serialDecodingExportDataContainerView, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(lookupView, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, serialDecodingFieldsContainerView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(lookupView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Bottom, 1, 0),

                NSLayoutConstraint.Create(serialDecodingFieldsContainerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(serialDecodingFieldsContainerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, lookupView, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(serialDecodingFieldsContainerView, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, fontSizeContainerView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(serialDecodingFieldsContainerView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Bottom, 1, 0),

                NSLayoutConstraint.Create(fontSizeContainerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(fontSizeContainerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, serialDecodingFieldsContainerView, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(fontSizeContainerView, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, _contentsView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(fontSizeContainerView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Bottom, 1, 0),

                NSLayoutConstraint.Create(_contentsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_contentsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, fontSizeContainerView, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(_contentsView, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, filterAddView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_contentsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Bottom, 1, 0),
                _contentsVisibleConstraint,

                NSLayoutConstraint.Create(filterAddView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(filterAddView, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, _contentsView, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(filterAddView, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, searchContainerView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(filterAddView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Bottom, 1, 0),

                NSLayoutConstraint.Create(searchContainerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(searchContainerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, filterAddView, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(searchContainerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(searchContainerView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _toolbarView, NSLayoutAttribute.Bottom, 1, 0)
            });

            // Any change in the toolbar's size re-runs the collapse logic against this view's
            // width.
            _toolbarView.FrameSizeChanged += OnToolbarFrameSizeChanged;

            _disposable.Add(Disposable.Create(() => _toolbarView.FrameSizeChanged -= OnToolbarFrameSizeChanged));

            return _toolbarView;
        }

        /// <summary>
        /// Returns an empty auto-layout view when there is no search view model; either the empty
        /// view or the located view goes into _disposable.
        /// </summary>
        private NSView CreateSearchContainerView()
        {
            NSView view;

            if (_serialDecodingTableViewModel.TableSearchViewModel is null)
                view = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            else
                view = _viewLocator.CreateView(_serialDecodingTableViewModel.TableSearchViewModel.GetType(), _serialDecodingTableViewModel.TableSearchViewModel) as NSView;

            _disposable.Add(view);

            return view;
        }

        /// <summary>
        /// The empty fallback is returned at once and is not added to _disposable; only a located
        /// view is.
        /// </summary>
        private NSView CreateFilterAddView()
        {
            if (_serialDecodingTableViewModel?.FilterAddViewModel is null)
                return new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };

            NSView view = _viewLocator.CreateView(_serialDecodingTableViewModel.FilterAddViewModel.GetType(), _serialDecodingTableViewModel.FilterAddViewModel) as NSView;

            _disposable.Add(view);

            return view;
        }

        /// <summary>
        /// No null check is made here, so ContentsViewModel must be set; the extra false argument
        /// is passed through to the view locator.
        /// </summary>
        private NSView CreateContentsView()
        {
            NSView view = _viewLocator.CreateView(_serialDecodingTableViewModel.ContentsViewModel.GetType(), _serialDecodingTableViewModel.ContentsViewModel, false) as NSView;
            _disposable.Add(view);

            return view;
        }

        private NSView CreateLookupView()
        {
            if (_serialDecodingTableViewModel.SerialDecodingLookupViewModel is null)
                return new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };

            NSView view = _viewLocator.CreateView(_serialDecodingTableViewModel.SerialDecodingLookupViewModel.GetType(), _serialDecodingTableViewModel.SerialDecodingLookupViewModel) as NSView;

            _disposable.Add(view);

            return view;
        }

        private NSView CreateFontSizeContainerView()
        {
            NSView view = _viewLocator.CreateView(_serialDecodingTableViewModel.TableFontSizeViewModel.GetType(), _serialDecodingTableViewModel.TableFontSizeViewModel) as NSView;
            _disposable.Add(view);

            return view;
        }

        private NSView CreateSerialDecodingFieldsContainerView()
        {
            NSView view = _viewLocator.CreateView(_serialDecodingTableViewModel.SerialDecodingFieldsViewModel.GetType(), _serialDecodingTableViewModel.SerialDecodingFieldsViewModel) as NSView;
            _disposable.Add(view);

            return view;
        }

        /// <summary>
        /// When there is no export view model, the fallback view has a fixed 150-point width
        /// (multiplier 0, constant 150). The lookup view therefore starts at 158 points, after the
        /// 8-point gap.
        /// </summary>
        private NSView CreateSerialDecodingExportDataContainerView()
        {
            NSView view;
            
            if (_serialDecodingTableViewModel.ExportDataViewModel is null)
            {
                view = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
                view.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 0.0f, 150.0f));
            }
            else
            {
                view = _viewLocator.CreateView(_serialDecodingTableViewModel.ExportDataViewModel.GetType(), _serialDecodingTableViewModel.ExportDataViewModel) as NSView;
            }
            
            _disposable.Add(view);

            return view;
        }

        /// <summary>
        /// When there is no filter view model, a placeholder with a fixed zero height is returned.
        /// Neither branch adds the view to _disposable here, because the caller does that.
        /// </summary>
        private NSView CreateSpacerView()
        {
            if (_serialDecodingTableViewModel.FilterViewModel is null)
            {
                var spacerView = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };

                spacerView.AddConstraint(NSLayoutConstraint.Create(spacerView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 0.0f));

                return spacerView;
            }
            else
            {
                var view = _viewLocator.CreateView(_serialDecodingTableViewModel.FilterViewModel.GetType(), _serialDecodingTableViewModel.FilterViewModel) as NSView;

                view.TranslatesAutoresizingMaskIntoConstraints = false;

                return view;
            }
        }

        /// <summary>
        /// Hooks the theme stream, the Columns collection events and the font-size property. Only
        /// the collection event is removed by hand, in Dispose; the other two live in _disposable.
        /// </summary>
        private void SetupBinding()
        {
            _disposable.Add(Velbebex.Services.Themes.Theme.ThemeChanged.Subscribe(OnThemeChanged));

            ((System.Collections.Specialized.INotifyCollectionChanged)_serialDecodingTableViewModel.Columns).CollectionChanged += TableViewModelColumnsCollectionChanged;

            // Columns already present are created at once on the calling thread; later additions
            // arrive through TableViewModelColumnsCollectionChanged on the main thread.
            foreach (var tableViewModelColumn in _serialDecodingTableViewModel.Columns)
                CreateColumn(tableViewModelColumn);

            _disposable.Add(_serialDecodingTableViewModel.AttachMethodUp(() => _serialDecodingTableViewModel.TableFontSize, TableFontSizeChanged));
        }

        /// <summary>
        /// Rescales the table relative to the previous size. For example, going from Size28 (12) to
        /// Size36 (14) gives a factor of 14/12 ≈ 1.167, so a 120-point column becomes 140 points
        /// and a 30-point row becomes 35 points.
        /// </summary>
        private void TableFontSizeChanged(AvailableFontOptions availableFontOptions)
        {
            var fontSize = GetFontSize(availableFontOptions);

            // The cast to float happens before the division; integer division would turn 14/12
            // into 1 and leave the sizes unchanged.
            float scaleFactor = (float)fontSize / _previousTableFontSize;

            // Stored before the loop so that the next change scales relative to this size.
            _previousTableFontSize = fontSize;

            var tableColumns = _tableView.TableColumns();

            for (var index = 0; index < tableColumns.Count(); index += 1)
            {
                var tableColumn = tableColumns[index];

                // Only ThemedHeaderCell headers get the new font; columns from CreateColumn always
                // have one.
                if (tableColumn.HeaderCell is ThemedHeaderCell tableHeaderCell)
                {
                    tableHeaderCell.ApplyFontSize(fontSize);
                }

                // Every column is scaled, hidden ones included, so their widths stay in proportion
                // when they are shown again.
                tableColumn.Width = tableColumn.Width * scaleFactor;
            }

            // Scaling is cumulative, so going back to the earlier option divides by the same ratio
            // and returns close to the earlier height.
            _tableView.RowHeight *= scaleFactor;

            // Passes the new size to the delegate before the reload that UpdateTableView queues.
            _delegate.FontSize = fontSize;

            UpdateTableView();
        }

        /// <summary>
        /// Maps each font option to the point size used by the table; any value not listed falls
        /// back to 12.
        /// </summary>
        private int GetFontSize(AvailableFontOptions tableFontSize)
        {
            switch (tableFontSize)
            {
                case AvailableFontOptions.Size12:
                    return 8;
                case AvailableFontOptions.Size20:
                    return 10;
                case AvailableFontOptions.Size28:
                    return 12;
                case AvailableFontOptions.Size36:
                    return 14;
                case AvailableFontOptions.Size42:
                    return 16;
                default:
                    return 12;
            }
        }

        /// <summary>
        /// Colors are applied at once on the UI thread and otherwise queued to the main thread; the
        /// reload is always queued through UpdateTableView.
        /// </summary>
        private void OnThemeChanged(Theme theme)
        {
            if (_synchronizer.IsOnUiThread())
                UpdateColors();
            else
                _synchronizer.InvokeOnMainThread(UpdateColorsOnMainThread);

            UpdateTableView();
        }

        private void UpdateColorsOnMainThread()
        {
            UpdateColors();
        }

        /// <summary>
        /// The whole change is handled on the main thread through a local function that captures
        /// the event args.
        /// </summary>
        private void TableViewModelColumnsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _synchronizer.InvokeOnMainThread(HandleColumnsCollectionChangedOnMainThread);

            void HandleColumnsCollectionChangedOnMainThread()
            {
                switch (e.Action)
                {
                    // Each new item is cast to a column view model and gets its own NSTableColumn
                    // and Enabled binding.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:

                        foreach (var newItem in e.NewItems)
                        {
                            CreateColumn((SerialDecodingTableColumnViewModel) newItem);
                        }

                        break;

                    // Table columns are matched by Identifier, which CreateColumn sets to the
                    // column Name. A name with no matching table column is skipped, and only the
                    // first match is removed.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        var columns = _tableView.TableColumns();

                        foreach (SerialDecodingTableColumnViewModel column in e.OldItems)
                        {
                            var columnToRemove = columns.Where(x => x.Identifier == column.Name).FirstOrDefault();

                            if (columnToRemove is not null)
                                _tableView.RemoveColumn(columnToRemove);
                        }

                        break;

                    // The array of columns is fetched before the loop, so removing columns does
                    // not change what is being iterated.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        var existingNSTableColumns = _tableView.TableColumns();

                        foreach (var nsTableColumn in existingNSTableColumns)
                        {
                            _tableView.RemoveColumn(nsTableColumn);
                        }

                        // Replace and Move actions change no columns but still fall through to the
                        // reload below.
                        break;
                }

                UpdateTableView();
            }
        }

        /// <summary>
        /// The column Name serves as the identifier, the header text and the sort key (ascending).
        /// The column can be resized by the user, and it stays hidden while Enabled is false.
        /// </summary>
        private void CreateColumn(SerialDecodingTableColumnViewModel tableViewModelColumn)
        {
            var column = new NSTableColumn(tableViewModelColumn.Name);

            column.HeaderCell = new ThemedHeaderCell();
            column.HeaderCell.StringValue = tableViewModelColumn.Name;
            column.SortDescriptorPrototype = new NSSortDescriptor(tableViewModelColumn.Name, true);
            column.ResizingMask = NSTableColumnResizing.UserResizingMask;
            column.Hidden = tableViewModelColumn.Enabled == false;

            // The binding keeps Hidden in step with later Enabled changes and goes into
            // _boundTableColumnDisposable.
            _boundTableColumnDisposable.Add(tableViewModelColumn.AttachMethodUp(() => tableViewModelColumn.Enabled, x => { column.Hidden = x == false; }));

            _tableView.AddColumn(column);
        }

        /// <summary>
        /// Always queues the reload through the synchronizer, even when it is already on the main
        /// thread.
        /// </summary>
        private void UpdateTableView()
        {
            _synchronizer.InvokeOnMainThread(ReloadTableData);

            void ReloadTableData() 
            {
                _tableView.ReloadData();
            }
        }

        private void UpdateColors()
        {
            _tableView.GridColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ViewBorder);
            _tableContainerView.Layer.BorderColor = ThemeColorExtensions.ToCGColor(ThemeArgs.ViewBorder);
        }

        /// <summary>
        /// Every frame change of this view re-checks whether the toolbar must collapse or expand.
        /// </summary>
        public override void SetFrameSize(CGSize newSize)
        {
            base.SetFrameSize(newSize);

            UpdateTableWidth(newSize.Width);
        }

        /// <summary>
        /// If the view is wider than the toolbar's fitting width, the last collapse step is undone,
        /// but only when there is a recorded step and the toolbar frame is wider than the width
        /// recorded for that step. Otherwise one more step is collapsed and the fitting width is
        /// recorded. For example, at a fitting width of 600 a 550-point view enters compact mode
        /// and records 600. If the fitting width is then 520, a 500-point view hides the contents
        /// view and records 520.
        /// </summary>
        private void UpdateTableWidth(nfloat newSize)
        {
            var fittingWidth = _toolbarView.FittingSize.Width;

            if (newSize > fittingWidth)
            {
                // An empty history means nothing is collapsed, so there is nothing to undo.
                if (!_widthHistory.Any())
                    return;

                // Acts as hysteresis: the toolbar frame must get wider than the width recorded at
                // the last collapse before that collapse is undone.
                if ((int) _toolbarView.Frame.Width <= _widthHistory.LastOrDefault())
                    return;

                // Undo runs in reverse order: the contents view comes back first, and compact mode
                // is left only once the contents view is visible.
                if (_isContentsHidden)
                {
                    _isContentsHidden = false;
                    _contentsView.Hidden = false;

                    if (_toolbarView.Constraints.Contains(_contentsHiddenConstraint))
                        _toolbarView.RemoveConstraint(_contentsHiddenConstraint);

                    if (!_toolbarView.Constraints.Contains(_contentsVisibleConstraint))
                        _toolbarView.AddConstraint(_contentsVisibleConstraint);
                }
                else
                {
                    if (_isCompact)
                    {
                        _isCompact = false;

                        foreach (var button in _toolbarView.Subviews.OfType<ConstrainedButton>())
                            button.ExitCompactMode();
                    }
                }

                // Drops the recorded entry that matches the step just undone.
                _widthHistory.Remove(_widthHistory.LastOrDefault());

                return;
            }

            // First narrowing step: only the ConstrainedButton children of the toolbar switch to
            // compact mode.
            if (!_isCompact)
            {
                _isCompact = true;

                foreach (var button in _toolbarView.Subviews.OfType<ConstrainedButton>())
                    button.EnterCompactMode();
            }
            else
            {
                // Both stages are already collapsed, so nothing changes and no width is recorded.
                if (_isContentsHidden)
                    return;

                _isContentsHidden = true;
                _contentsView.Hidden = true;

                if (_toolbarView.Constraints.Contains(_contentsVisibleConstraint))
                    _toolbarView.RemoveConstraint(_contentsVisibleConstraint);

                if (!_toolbarView.Constraints.Contains(_contentsHiddenConstraint))
                    _toolbarView.AddConstraint(_contentsHiddenConstraint);
            }

            // Records the width the toolbar needed before this step, which the widening branch
            // later compares against.
            _widthHistory.Add((int) fittingWidth);
        }

        /// <summary>
        /// The size argument is ignored; the check always uses this view's own frame width.
        /// </summary>
        private void OnToolbarFrameSizeChanged(CGSize size)
        {
            UpdateTableWidth(Frame.Width);
        }

        /// <summary>
        /// Removes the Columns event handler by hand, then releases the subscriptions, unhooks,
        /// child views and column bindings before the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)_serialDecodingTableViewModel.Columns).CollectionChanged -= TableViewModelColumnsCollectionChanged;

                _disposable.Dispose();
                _boundTableColumnDisposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
