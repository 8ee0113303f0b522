/*
 * Binds a view model's string property and string-collection property to a grid of selectable
 * ThemedButton2 cells. The constructor resolves both properties from lambda expressions,
 * subscribes to view-model property changes on the main scheduler, then builds one cell per
 * collection item and selects the cell whose ResourceKey equals the string. Pressing a cell writes
 * its key back to the string property, while replacing or changing the collection rebuilds every
 * cell and the constraints. Frame-width changes recompute column widths, and a throttled merge of
 * the cells' WidthChanged events triggers a constraint update. Dispose detaches the collection and
 * cell handlers.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using AppKit;
using CoreGraphics;
using Velbebex.Interfaces;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.GarraRio;
using Velbebex.Services.Helpers;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reflection;
using Foundation;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Velbebex.Helpers.Extensions.Enumerable;

namespace SerialDecodingViews
{
	public class CollectionGridView<T> : NSView where T: ViewModelBase
	{
		
		private int columnCount;
		private readonly T viewModel;
		private readonly PropertyInfo stringPropertyInfo;
		private readonly PropertyInfo newPropertyInfo;
		protected readonly ISynchronizer synchronizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<ISynchronizer>();
		private readonly CompositeDisposable subscriptions = new CompositeDisposable();
		private readonly BindingMode layout;
		private readonly BindingMode orientation;
		private readonly Func<int, string, string> defaultText;
		private int[] columnWidths;
		public event EventHandler Changed;
		private readonly Func<String,String> validate; 
		private readonly Func<String,String> format;
		private bool isEditable;
		private bool isActive = true;
		private int cellSpacing;
		private int topMargin;
		private int rightMargin;
		/// <summary>
		/// Last frame width, truncated to int, for which column widths were handled; it starts at
		/// zero, so a zero-width frame does nothing extra.
		/// </summary>
		private int iDivLastContainerCall;
		private IDisposable disposable;
		private NSTextAlignment textAlignment;
		private readonly LayoutFacade gridViewLayoutStrategy;
		private ObservableCollection<String> pcbGridcollectionview;
		
		public CollectionGridView(T viewModel, Expression<Func<T, string>> stringPropertyInfo, Expression<Func<T, ObservableCollection<string>>> newPropertyInfo, Func<string,string> validate = null, Func<string,string> format = null, BindingMode layout = BindingMode.Vertical, bool isEditable = true, int columnCount = -1, Func<int, string, string> defaultText = null, int topMargin=-1, int rightMargin=-1)
		{
			if (viewModel == null) 
			{
				throw new ArgumentNullException("vm");
			}

			if (stringPropertyInfo == null) 
			{
				throw new ArgumentNullException("vm");
			}

			if (newPropertyInfo == null) 
			{
				throw new ArgumentNullException("vm");
			}


			this.viewModel = viewModel;
			this.format = format;
			this.validate = validate;
			// The casts need each lambda body to be a plain member access such as x => x.Name; any
			// other body throws InvalidCastException, and a field rather than a property yields
			// null.
			this.stringPropertyInfo =
				((MemberExpression)((LambdaExpression) stringPropertyInfo).Body).Member as PropertyInfo;
			this.newPropertyInfo =
				((MemberExpression)((LambdaExpression) newPropertyInfo).Body).Member as PropertyInfo;
			this.layout = layout;
			this.orientation = layout;
			// The default of -1 means unset, so callers must pass a column count explicitly.
			if (columnCount == -1) {
				throw new NullReferenceException("The Wrap Point must be set");
			}
			this.columnCount = columnCount;
			this.defaultText = defaultText;
			this.isEditable = isEditable;
			this.gridViewLayoutStrategy = new LayoutFacade(layout, columnCount);
			
			this.topMargin = topMargin;
			this.rightMargin = rightMargin;
			
			// Held in subscriptions so Dispose ends it; the IsDisposed checks elsewhere use the
			// same object as the disposal flag.
			subscriptions.Add(viewModel.WhenPropertyChanged.ObserveOn(synchronizer.MainScheduler).Subscribe(this.VmOnPropertyChanged));
			
			TranslatesAutoresizingMaskIntoConstraints = false;
			AutoresizesSubviews = true;
			Font = AppFonts.SystemFontMedium;
			// Set before the cells are built so that SetUpCell copies this font and alignment onto
			// every new cell; cells must exist before SelectCellByValue can mark one.
			TextAlignment = NSTextAlignment.Right;
			ReloadCollection();
			SelectCellByValue();
		}

		public override void SetFrameSize(CGSize newSize)
		{
			// Work is done only when the integer width changes, and column widths are computed
			// only for vertical layout; each cell's Padding value is its index into columnWidths.
			if (iDivLastContainerCall != (int)newSize.Width) {
				if (layout == BindingMode.Vertical) {
					columnWidths = CommonUiHelper.Widths((int)newSize.Width, columnCount);
					// The foreach casts every subview, so all subviews here must be ThemedButton2.
					foreach (ThemedButton2 subview in Subviews) 
					{
						subview.ContentWidth = columnWidths[subview.Padding];
					}
				}
				iDivLastContainerCall = (int)newSize.Width;
			}

			base.SetFrameSize(newSize);
		}

		public BindingMode Orientation => orientation;


		public bool IsActive {
			get => isActive; 
			set {
				
				if (isActive == value) {
					return;
				}
				isActive = value;
				// Listeners are notified before the new state is pushed down to the cells; setting
				// the same value raises nothing.
				if (Changed != null) {
					Changed(this, EventArgs.Empty);
				}
				SetIsActive(value);
			}
		}

		private void SetIsActive(bool isActive) {
			foreach (var subview in Subviews.OfType<ThemedButton2>())
			{
				subview.IsActive = isActive;
			}
		}

		public NSFont Font { get; set; }

		public NSTextAlignment TextAlignment
		{
			get => textAlignment;
			set
			{
				if (textAlignment == value)
				{
					return;
				}
				textAlignment = value;
				foreach (var subview in Subviews.OfType<ThemedButton2>())
				{
					subview.TextAlignment = textAlignment;
				}
			}
		}

		public int CellSpacing
		{
			get => cellSpacing;
			set
			{
				// No equality check, so every set rewrites ContentHeight on all current cells.
				cellSpacing = value;

				foreach (ThemedButton2 subview in Subviews)
				{
					subview.ContentHeight = cellSpacing;
					
				}

			}
			
		}

		public void SelectCellByValue()
		{
			// Returns without changes once disposed, or when the string property is null, leaving
			// any existing selection in place; a value with no matching cell leaves nothing
			// selected.
			if (subscriptions.IsDisposed) 
			{
				return;
			}
					
			var children = Subviews.OfType<ThemedButton2>().ToArray();
			var selectedChildren = children.Where(c => c.IsSelected);
			
			var existingText = stringPropertyInfo.GetValue(viewModel) as string;
			if (existingText == null) {
				return;
			}

			foreach (var child in selectedChildren) 
			{
				child.IsSelected = false;
			}

			var matchingChild = children.FirstOrDefault(c => c.ResourceKey == existingText);
			if (matchingChild != null) {
				matchingChild.IsSelected = true;
			}
		}

		private void ReloadCollection()
		{
			if (subscriptions.IsDisposed) 
			{
				return;
			}

			// Moves the CollectionChanged handler from the old collection to the new one; cells
			// are rebuilt only when HasChangedFrom reports a difference from the previous
			// collection.
			var previousCollection = pcbGridcollectionview;
			if (pcbGridcollectionview != null) 
			{
				pcbGridcollectionview.CollectionChanged -= OnDeviceCountChanged;
			}
			pcbGridcollectionview = newPropertyInfo.GetValue(viewModel) as ObservableCollection<string>;
			if (pcbGridcollectionview != null) {
				pcbGridcollectionview.CollectionChanged += OnDeviceCountChanged;
			}
			
			if (pcbGridcollectionview.HasChangedFrom(previousCollection)) {
				BuildTextFields();
			}
		}

		private void OnDeviceCountChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Any collection change rebuilds all cells and then restores the selection from the
			// string property.
			BuildTextFields();
			SelectCellByValue();
		}
	
		private void BuildTextFields()
		{
			// A null or empty collection returns before ClearCells, so the previous cells stay on
			// screen.
			if (subscriptions.IsDisposed || pcbGridcollectionview == null || !pcbGridcollectionview.Any()) {
				return;
			}

			ClearCells();
	
			for (var i = 0; i < pcbGridcollectionview.Count; i++)
			{
				var isVertical = layout == BindingMode.Vertical;
				var gridViewPosition = GridPositionForIndex(i);
				var count = pcbGridcollectionview.Count;
				var lineCount = (count - 1) / columnCount + 1;
				var rows = isVertical ? lineCount : columnCount;
				var columns = isVertical ? columnCount : lineCount;
				var lastColumn = columns - 1;
				var lastRow = rows - 1;
				var isPartial = count % columnCount != 0;

				var isLeft = gridViewPosition.X == 0;
				// Edge flags tell each cell which grid borders it touches in a partly filled grid.
				// Vertical, 3 columns, 7 items: 3 rows, 7 % 3 = 1; item 6 sits at (0,2) and is
				// right-edged because x equals 1 - 1; item 4 at (1,1) is bottom-edged because y is
				// lastRow - 1 and x > 0, leaving no cell below it.
				var isRight = gridViewPosition.X == lastColumn ||
					(isPartial && (isVertical ? gridViewPosition.Y == lastRow : gridViewPosition.X == lastColumn - 1) &&
					 (isVertical ? gridViewPosition.X == count % columns - 1 : gridViewPosition.Y > count % rows - 1));
				var isTop = gridViewPosition.Y == 0;
				var isBottom = gridViewPosition.Y == lastRow ||
					(isPartial && (isVertical ? gridViewPosition.Y == lastRow - 1 : gridViewPosition.X == lastColumn) &&
					 (isVertical ? gridViewPosition.X > count % columns - 1 : gridViewPosition.Y == count % rows - 1));

				// The raw item is passed as formattedText only when a format function exists;
				// otherwise null.
				var formattedText = format != null ? pcbGridcollectionview[i] : null;
	            var view = gridViewLayoutStrategy.FormatText(pcbGridcollectionview[i], formattedText, validate, format, isEditable,
		            false, false, isLeft, isRight, isTop, isBottom, defaultText, topMargin, rightMargin, gridViewPosition.X);
				SetUpCell(view);
				AddSubview(view);
			}

			// Replaced on each rebuild after ClearCells disposed the previous one. Throttle
			// collapses a burst of width changes into one call 30 ms after the last, and it fires
			// off the main thread, which is why KeyUpHandler dispatches back.
			disposable = Subviews.OfType<ThemedButton2>()
				.Select(x => Observable.FromEvent<int>(handler => x.WidthChanged += handler, handler => x.WidthChanged -= handler))
				.Merge()
				.Throttle(TimeSpan.FromMilliseconds(30)).Subscribe(this.KeyUpHandler);

			// New constraints replace all of this view's constraints, and the new cells take the
			// current active state.
			RemoveConstraintsAndLayout();
			SetIsActive(IsActive);
		}

		private GridPoint GridPositionForIndex(int index)
		{
			var isVertical = layout == BindingMode.Vertical;
			// Vertical fills rows left to right, horizontal fills columns top to bottom; with 3
			// columns, index 5 maps to (2,1) vertically and (1,2) horizontally.
			var x = isVertical ? index % columnCount : index / columnCount;
			var y = isVertical ? index / columnCount : index % columnCount;
			return new GridPoint(x, y);
		}

		private void SetUpCell(ThemedButton2 textField)
		{
			var gridViewItem = textField;
			var font = this.Font;
			var align = this.TextAlignment;
			gridViewItem.Font = font;
			gridViewItem.TextAlignment = align;
			// columnWidths stays null until a vertical-layout width change, so earlier cells keep
			// their own width.
			if (columnWidths != null) 
			{
				textField.ContentWidth = columnWidths[textField.Padding];
			}
			textField.Pressed += HandleGridViewItemChanged;
		}

		private void RemoveGridViewItemChanged(ThemedButton2 viewField)
		{
			viewField.Pressed -= HandleGridViewItemChanged;
		}
		
		private void HandleGridViewItemChanged(ThemedButton2 viewField)
		{
			var selectedGridView = Subviews.OfType<ThemedButton2>().FirstOrDefault(s => s.IsSelected);
			if (selectedGridView != null)
			{
				selectedGridView.IsSelected = false;
			}
			viewField.IsSelected = true;
			// Clears the first selected cell, selects the pressed one and writes its key to the
			// view model; if that raises a property change, VmOnPropertyChanged reselects from the
			// same value.
			stringPropertyInfo.SetValue(viewModel, viewField.ResourceKey);
		}
		
		private void KeyUpHandler(int action) 
		{
			synchronizer.InvokeOnMainThread(this.ReloadConstraints);
		}

		private void ClearCells()
		{
			// Subviews is an array obtained once, so removing cells inside the loop does not
			// disturb the iteration.
			foreach (var subview in Subviews.OfType<ThemedButton2>())
			{
				subview.RemoveFromSuperview();
				RemoveGridViewItemChanged(subview);
				subview.Dispose();
			}

			disposable?.Dispose();
		}
		
		private void RemoveConstraintsAndLayout()
		{
			// With no subviews the existing constraints are left untouched.
			if (Subviews.Length == 0) 
			{
				return;
			}
			RemoveConstraints(Constraints);
			AddConstraints(gridViewLayoutStrategy.BuildConstraints(this, Subviews));
		}

		private void ReloadConstraints()
		{
			UpdateConstraints();
		}

		protected override void Dispose(bool disposing)
		{
			// After subscriptions is disposed, the IsDisposed guards make later reload, build and
			// select calls return without doing anything.
			if (disposing) {
				if (pcbGridcollectionview != null) 
				{
					pcbGridcollectionview.CollectionChanged -= OnDeviceCountChanged;				
				}
				ClearCells();
				subscriptions.Dispose();
			}
			base.Dispose(disposing);
		}

		private void VmOnPropertyChanged(string propertyName)
		{
			if (propertyName == stringPropertyInfo.Name)
			{
				SelectCellByValue();
				return;
			}

			// A changed collection property is rebound first and then the selection is reapplied
			// to the new cells.
			if (propertyName == newPropertyInfo.Name)
			{
				ReloadCollection();
				SelectCellByValue();
			}
		}
	}
}
