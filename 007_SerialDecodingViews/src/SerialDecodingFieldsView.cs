/*
 * Shows a button that opens a transient popover listing the serial-decoding fields in a grid. The
 * constructor builds the grid, its themed container and the popover. It then subscribes to the
 * fields collection, so that any change recomputes the column count and grid width. Clicking shows
 * the popover. Disposing unhooks both event handlers before releasing everything held in the
 * disposable collection.
 */
using System;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using CoreGraphics;
using ObjCRuntime;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields;
using Velbebex.MVVM.Base;
using Velbebex.Services.Themes;
using System.Reactive.Concurrency;

namespace SerialDecodingViews
{
	public class FieldsPopover : ConstrainedButton
	{
		private readonly SerialDecodingFieldsViewModel _serialDecodingFieldsViewModel;
		private DataTableView<SerialDecodingFieldItemViewModel> _gridCollectionView;
		private NSPopover _fieldsPopOver;
		private NSViewController _viewController;
		private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
		/// <summary>
		/// This constraint fixes the grid's width, not its height, and UpdateColumns rewrites its
		/// constant whenever the field count changes.
		/// </summary>
		private NSLayoutConstraint _heightConstraint;

		private readonly CompositeDisposable _disposables = new CompositeDisposable();


		public FieldsPopover(SerialDecodingFieldsViewModel serialDecodingFieldsViewModel)
        {
			_serialDecodingFieldsViewModel = serialDecodingFieldsViewModel;
			
			AddSubviews();
			ManageFields();

			_serialDecodingFieldsViewModel.Invalidate();
		}


		private void AddSubviews()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;

			ImagePosition = NSCellImagePosition.ImageLeft;

			ImageSize = new CGSize(52, 32);

			_gridCollectionView = new DataTableView<SerialDecodingFieldItemViewModel>(_serialDecodingFieldsViewModel.Fields, null, false)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
		        RowHeight = 22,
                IntercellSpacing = new CGSize(10, 10),
				ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None
			};

			_disposables.Add(_gridCollectionView);

			// Multiplier 1 with no second item makes this a fixed width, which stays at zero until
			// UpdateColumns first sets it.
			_heightConstraint = NSLayoutConstraint.Create(_gridCollectionView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 0);
			_gridCollectionView.AddConstraint(_heightConstraint);

			var content = new ThemedView() {TranslatesAutoresizingMaskIntoConstraints = false, DrawsBackground = true, BackgroundTheme = ThemeArgs.DarkToolTip, BorderTheme = ThemeArgs.DarkToolTipBorder};

			_disposables.Add(content);
			
			content.AddSubview(_gridCollectionView);
		
			// These constraints keep the grid 2 points inside the container on every side.
			content.AddConstraints(new []
			{
				NSLayoutConstraint.Create(_gridCollectionView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, content,  NSLayoutAttribute.Left, 1, 2),
				NSLayoutConstraint.Create(_gridCollectionView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, content, NSLayoutAttribute.Top, 1, 2),
				NSLayoutConstraint.Create(_gridCollectionView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, content, NSLayoutAttribute.Right, 1, -2),
				NSLayoutConstraint.Create(_gridCollectionView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, content,  NSLayoutAttribute.Bottom, 1, -2)
			});

			AddConstraints(new []
			{
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22)
			});

			_viewController = new NSViewController();

			_disposables.Add(_viewController);

			_viewController.View =  content;

			// Transient behaviour closes the popover when the user interacts outside it.
			_fieldsPopOver = new NSPopover()
			{
				Animates = true,
				Behavior = NSPopoverBehavior.Transient
			};

			_disposables.Add(_fieldsPopOver);

			_fieldsPopOver.ContentViewController = _viewController;

			Clicked += OnClicked;
		}

		private void ManageFields()
		{
			((INotifyCollectionChanged)_serialDecodingFieldsViewModel.Fields).CollectionChanged += Fields_CollectionChanged;

			// UpdateColumns sets the initial layout here, and after that only the
			// collection-changed handler keeps it current.
			UpdateColumns();

			_disposables.Add(this.Localize("SerialDecoding._viewColumnsSubMenu.Text"));

			IconName = "IconsImages.SerialDecoding_FieldsMid_104x64";
		}

		private void Fields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateColumns();
		}

		private void UpdateColumns()
		{
			var totalFields = _serialDecodingFieldsViewModel.Fields.Count;

			// This is ceiling division at eight fields per column: 17 fields give 2 + 1 = 3
			// columns, 16 give exactly 2, and an empty list gives 0 columns and a zero-width grid.
			var numberOfColumns = totalFields / 8 + ((totalFields % 8) > 0 ? 1 : 0);
			var columnWidth = 100;

			_gridCollectionView.TargetColumnCount = numberOfColumns;
			// Each column is 98 wide while 100 is reserved per column, so 3 columns make the grid
			// 300 wide.
			_gridCollectionView.ColumnWidth = columnWidth - 2;
			_heightConstraint.Constant = columnWidth * numberOfColumns;
		}

		private void OnClicked(object sender, EventArgs e)
		{
			// The popover is anchored to the button's whole bounds on its MinY edge.
			_fieldsPopOver.Show(Bounds, this, NSRectEdge.MinYEdge);
		}


		protected override void Dispose(bool disposing)
		{
			// The handlers are removed before the disposables are released, so a later change to
			// the fields collection cannot call UpdateColumns on a disposed grid or keep this view
			// reachable.
			if (disposing)
			{
				((INotifyCollectionChanged)_serialDecodingFieldsViewModel.Fields).CollectionChanged -= Fields_CollectionChanged;
				Clicked -= OnClicked;
				_disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}


	internal static class ViewSizes
	{
		/// <summary>
		/// Each read returns a new 44 by 64 size rather than a cached instance.
		/// </summary>
		internal static Velbebex.Common.Types.Drawing.Size DefaultSize => new Velbebex.Common.Types.Drawing.Size(44, 64);
	}
}
