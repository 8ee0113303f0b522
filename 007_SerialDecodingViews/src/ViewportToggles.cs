using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace SerialDecodingViews {
    /// <summary>
    /// Shows every channel as a toggle in a grid of four columns under the caption found at the key
    /// "Viewports.ViewportChannelToggle".
    /// </summary>
    public class ViewportChannelToggleView : DataSourceToggleBaseView {
        /// <summary>Initializes a new instance of the <see cref="ViewportChannelToggleView" /> class.</summary>
        /// <param name="viewModel">The view model.</param>
        public ViewportChannelToggleView(ViewChannelToggleViewModel viewModel) : base(viewModel, "Viewports.ViewportChannelToggle", 4) { }
    }

    /// <summary>
    /// Caption above a grid of toggles. Subclasses pick the localization key and how many toggles
    /// share one row.
    /// </summary>
    public class DataSourceToggleBaseView : NSView {
        /// <summary>The data source toggle table</summary>
        private DataTableView<DataSourceToggleItemViewModel> _dataSourceToggle;

        /// <summary>
        /// Owns the label, the table and the localization subscription, so that one Dispose
        /// releases them all.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        /// <summary>The toggle label</summary>
        private ThemedTextField2 _label;

        /// <summary>The view locator</summary>
        private readonly IViewLocator _locator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        /// <summary>The data source toggle view model</summary>
        private readonly DataSourceToggleViewModelBase _viewModel;
        /// <summary>
        /// The key is stored rather than passed along because LocalizeViews runs after AutoLayout
        /// and reads it from the field.
        /// </summary>
        private readonly string _localizationKey;
        /// <summary>
        /// Despite the name, this is the column count. It divides the usable width and sets
        /// TargetColumnCount.
        /// </summary>
        private readonly int _visibleRows;

        /// <summary>Initializes a new instance of the <see cref="DataSourceToggleBaseView" /> class.</summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="localizationKey">The localization key</param>
        /// <param name="visibleRows">The number of toggle columns.</param>
        public DataSourceToggleBaseView(DataSourceToggleViewModelBase viewModel, string localizationKey, int visibleRows) {
            // The fields must be assigned before AutoLayout runs, because AutoLayout reads
            // _viewModel.ChannelToggleItems and divides by _visibleRows. A null view model or a
            // zero count fails here, in the constructor.
            _viewModel = viewModel;
            _localizationKey = localizationKey;
            _visibleRows = visibleRows;

            // Set the auto layout
            AutoLayout();
            // Set the key
            LocalizeViews();
        }

        /// <summary>
        /// The label is pinned across the top with a fixed height of 15. The table starts 3 points
        /// below it and fills the rest of the view, indented from the left edge. Column width is
        /// the spacing width left after the caption and offset, split evenly, so four columns each
        /// get a quarter of it.
        /// </summary>
        private void AutoLayout() {
            // Determine if the auto layout should translate autoresizing mask into constraints
            TranslatesAutoresizingMaskIntoConstraints = false;

            // Create the label
            _label = new ThemedTextField2 {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFont
            };

            // Dispose the label with the view
            _disposable.Add(_label);

            // Create the data source toggle table
            _dataSourceToggle = new DataTableView<DataSourceToggleItemViewModel>(_viewModel.ChannelToggleItems, null, false) {
                TranslatesAutoresizingMaskIntoConstraints = false,
                RowHeight = (nfloat)ConstantTable.GetDouble(21),
                ColumnWidth = ((nfloat)SpacingMetrics.LineCount - SpacingMetrics.CaptionWidth - SpacingMetrics.Column1Offset) / _visibleRows,
                TargetColumnCount = _visibleRows,
                IntercellSpacing = new CGSize(ConstantTable.GetDouble(17), ConstantTable.GetDouble(7))
            };

            // Dispose the toggle table with the view
            _disposable.Add(_dataSourceToggle);

            // Layout the label
            AddSubview(_label);

            // Layout the channel toggle
            AddSubview(_dataSourceToggle);

            // Layout the constraints
            AddConstraints(
                           // Constrain the Label Top to the View Top
                           NSLayoutConstraint.Create(_label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),

                           // Constrain the Label Left to the View Left
                           NSLayoutConstraint.Create(_label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),

                           // Constrain the Label Right to the View Right
                           NSLayoutConstraint.Create(_label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),

                           // Constrain the Label Height to a fixed size
                           NSLayoutConstraint.Create(_label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 15),

                           // Constrain the Channel Toggle Top to the Label Bottom
                           NSLayoutConstraint.Create(_dataSourceToggle, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _label, NSLayoutAttribute.Bottom, 1, 3),

                           // Constrain the Channel Toggle Left to the View Left
                           NSLayoutConstraint.Create(_dataSourceToggle, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, ConstantTable.GetInt32(76)),

                           // Constrain the Channel Toggle Right to the View Right
                           NSLayoutConstraint.Create(_dataSourceToggle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),

                           // Constrain the Channel Toggle Bottom to the View Bottom
                           NSLayoutConstraint.Create(_dataSourceToggle, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0));
        }


        /// <summary>
        /// Must run after AutoLayout has created _label. The binding it returns is kept so the
        /// localization stops when the view is disposed.
        /// </summary>
        private void LocalizeViews() {
            // Set the toggle 
            _disposable.Add(_label.Localize(_localizationKey));
        }

        /// <summary>Releases the unmanaged resources used by the <see cref="NSView" />.</summary>
        /// <param name="disposing">
        ///     <see langword="true" /> to release both managed and unmanaged resources;
        ///     <see langword="false" /> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing) {
            // Only an explicit dispose releases the children. A finalizer pass leaves the managed
            // objects to the runtime.
            if (disposing) {
                _disposable.Dispose();
            }

            // The base class is still called on both paths so the native view is released.
            base.Dispose(disposing);
        }
    }
}
