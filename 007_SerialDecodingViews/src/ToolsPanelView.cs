/*
 * A panel that draws a separator line over a two-column table of tool view models. The table shows
 * a local copy of the view model's filtered favourites, and a collection-changed handler keeps
 * that copy in step. An extra "more tools" item is added to the table after it is created. On
 * resize, the panel works out how many rows fit and sets the table's selected index from that
 * count. Dispose detaches the handler before releasing the subviews.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Toolbars;

namespace SerialDecodingViews
{
	public class ToolsPanelView : NSView
	{
		private readonly CompositeDisposable disposables = new CompositeDisposable();
		private readonly ToolsPanelViewModel viewModel;
		private readonly IViewLocator viewLocator;
		private readonly int rowHeight;
		private DataTableView<ViewModelBase> outlineView;
		/// <summary>
		/// Seeded from FilteredFavouritesList and updated only by OnCollectionChanged, so the table
		/// never shares the source list.
		/// </summary>
		private readonly ObservableCollection<ViewModelBase> content;

		public ToolsPanelView(ToolsPanelViewModel viewModel)
		{
			viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
			this.viewModel = viewModel;
			// The separator is one point high, inset 1 point from the left and 5 from the right.
			// The table starts 5 points below it.
			var separatorLine = new ThemedView() { BorderWidth = 1, BorderTheme = ThemeArgs.VelbebexLeftToolbar_Separator, TranslatesAutoresizingMaskIntoConstraints = false };
			AddSubview(separatorLine);
			disposables.Add(separatorLine);
			content = new ObservableCollection<ViewModelBase>(viewModel.FilteredFavouritesList);
			outlineView = new DataTableView<ViewModelBase>(content, null, true) { TargetColumnCount = 2, TranslatesAutoresizingMaskIntoConstraints = false };
			outlineView.AddItem(viewModel.MoreToolsToolsPanelViewModel);
			AddSubview(outlineView);
			disposables.Add(outlineView);
			// Height of one row including spacing; it must be read after the table exists, since
			// SetFrameSize divides by it.
			rowHeight = (int)(outlineView.RowHeight + outlineView.IntercellSpacing.Height);
			AddConstraints(
				NSLayoutConstraint.Create(separatorLine, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(separatorLine, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 1),
				NSLayoutConstraint.Create(separatorLine, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -5),
				NSLayoutConstraint.Create(separatorLine, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 1),
				NSLayoutConstraint.Create(outlineView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, separatorLine, NSLayoutAttribute.Bottom, 1, 5),
				NSLayoutConstraint.Create(outlineView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(outlineView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0)
			);
			// Attached last, after content has been seeded, so the copy does not miss or duplicate
			// changes.
			viewModel.FilteredFavouritesList.CollectionChanged += OnCollectionChanged;
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					var newItems = e.NewItems?.Count ?? 0;
					for (int i = 0; i < newItems; i++)
					{
						var viewModel = e.NewItems[i] as ViewModelBase;
						if (viewModel == null)
						{
							continue;
						}

						// New items keep their source position. For example, two items at
						// NewStartingIndex 2 go to indexes 2 and 3, and any index past the end is
						// appended instead.
						var pos = e.NewStartingIndex + i;
						if (pos <= content.Count)
							content.Insert(pos, viewModel);
						else
							content.Add(viewModel);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					// Removal matches by value, so each old item removes its first equal entry in
					// content.
					foreach (var item in e.OldItems)
						content.Remove(item as ViewModelBase);
					break;
				case NotifyCollectionChangedAction.Reset:
					content.Clear();
					break;
				// Move and Replace changes are not applied to content.
				default:
					break;
			}

		}

		public override void SetFrameSize(CGSize newSize)
		{
			base.SetFrameSize(newSize);

			// The division is on integers. A height of 100 with a row height of 24 gives 4 rows,
			// so the selected index becomes 8 (two items per row).
			int numberOfRows = (int)newSize.Height / rowHeight;
			outlineView.SelectedIndex = numberOfRows * 2;

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribed first, so the source list stops calling into this view once its
				// table is disposed.
				viewModel.FilteredFavouritesList.CollectionChanged -= OnCollectionChanged;
				disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
