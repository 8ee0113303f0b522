/*
 * Shows a channel option's range list in a table view that fills this view, and links the table's
 * page size to the view model's Index. The constructor's steps must run in order: the table is
 * created before it is added, constrained and bound, and Invalidate runs only once the binding
 * exists. Disposing the view disposes the table and its binding together.
 */
using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions;
using System;
using System.Linq;
using System.Reactive.Disposables;


namespace SerialDecodingViews
{
	public class ChannelRangeOptionView : NSView
	{
		private ChannelRangeOptionViewModel ChannelOptionViewModel;
		private DataTableView<ChannelRangeViewModel> ChannelRangeCollectionView;

		readonly CompositeDisposable _bindHandles = new CompositeDisposable();

		public ChannelRangeOptionView (ChannelRangeOptionViewModel channelOption) {
			ChannelOptionViewModel = channelOption;

			InitializeCollectionView();
			AddSubviews();
			AddChannelRangeCollectionViewConstraints();
			Bind();
			// Called last so any change it causes already reaches the bound table.
			ChannelOptionViewModel.Invalidate();
		}

		private IViewLocator ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

		private void InitializeCollectionView() {
			// PageSize starts at the current Index so the first layout matches the view model
			// before the binding takes over.
			ChannelRangeCollectionView = new DataTableView<ChannelRangeViewModel>(ChannelOptionViewModel.RangeList, null, false) {
				TranslatesAutoresizingMaskIntoConstraints = false,
				PageSize = ChannelOptionViewModel.Index,
				RowHeight = 33,
				ColumnWidth = 3,
				TargetColumnCount = 8
			};
		}

		/// <summary>
		/// Pins all four edges to this view; the right edge sits 1 point inside.
		/// </summary>
		private void AddChannelRangeCollectionViewConstraints() {
			AddConstraints(new[] {
				NSLayoutConstraint.Create(ChannelRangeCollectionView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(ChannelRangeCollectionView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -1),
				NSLayoutConstraint.Create(ChannelRangeCollectionView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(ChannelRangeCollectionView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
			});
		}

		private void AddSubviews() {
			AddSubview(ChannelRangeCollectionView);
		}

		private void Bind() {
			// Collection View.
			_bindHandles.Add(ChannelRangeCollectionView);

			// Stored with the table in _bindHandles, so one Dispose releases both.
			_bindHandles.Add(ChannelRangeCollectionView.AttachPropertyUp(ChannelOptionViewModel, () => ChannelRangeCollectionView.PageSize, () => ChannelOptionViewModel.Index));
		}
		/// <summary>
		/// The base is called whether or not disposing is true; managed handles are released only
		/// when it is.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				_bindHandles.Dispose();
			}

			// Call base.
			base.Dispose(disposing: disposing);
		}
	}
}
