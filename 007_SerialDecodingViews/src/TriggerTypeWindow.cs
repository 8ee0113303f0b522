/*
 * A closable, titled, document-modal window that lists the available trigger types from a
 * TriggerTypeSelectionOptionViewModel in a three-column grid table. InitializeView replaces the
 * content view with a themed, bordered view and adds the table, pinned to its leading edge and
 * full width. It also registers the table for disposal, and Dispose releases everything collected.
 * _viewModel must be set before InitializeView runs, because the table reads its
 * AvailableTypeCollection.
 */
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Triggers;

namespace SerialDecodingViews {
	public partial class TriggerTypeWindow : NSWindow {
		const NSWindowStyle STYLE = NSWindowStyle.Closable | NSWindowStyle.Titled | NSWindowStyle.DocModal;
		
		readonly CompositeDisposable _disposables;
		readonly IViewLocator _viewLocator;
		private TriggerTypeSelectionOptionViewModel _viewModel;
		private DataTableView<TriggerTypeSelectionItemViewModel> _tableView;
		
		
		private void InitializeView() {
			ContentView = new ThemedView() {
				BorderTheme = ThemeArgs.Toolbar,
				BorderWidth = 1,
				BackgroundTheme = ThemeArgs.WindowMargins,
				TranslatesAutoresizingMaskIntoConstraints = false
			};

			// Rows and columns are both sized by ValueSource.a(67) and spaced by
			// ValueSource.c(12), and column autoresizing is off so the table keeps those widths.
			_tableView = new DataTableView<TriggerTypeSelectionItemViewModel>(_viewModel.AvailableTypeCollection, null, false) {
				ColumnWidth = ValueSource.a(67),
				RowHeight = ValueSource.a(67),
				TargetColumnCount = 3,
				IntercellSpacing = new CGSize(ValueSource.c(12), ValueSource.c(12)),
				ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None
			};

			ContentView.AddSubview(_tableView);

			ContentView.AddConstraints(new NSLayoutConstraint[] {
				NSLayoutConstraint.Create(_tableView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, ContentView,
					NSLayoutAttribute.Leading, 1.0f, 0.0f),
				
				NSLayoutConstraint.Create(_tableView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, ContentView,
					NSLayoutAttribute.Width, 1.0f, 0.0f),
				
				});
			
			_disposables.Add(_tableView);
		}

		/// <inheritdoc />
		protected override void Dispose(bool disposing) {
			if (disposing) {
				_disposables.Dispose();
			}
			
			base.Dispose(disposing);
		}
	}
}
