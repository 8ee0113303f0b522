/*
 * Builds and runs a document-modal macOS window that lists recent files from a
 * RecentFilesDialogViewModel in a scrolling multi-column table, above a bar holding Cancel and
 * Browse buttons. BuildLayout creates the themed content view, the button bar, the scroll view and
 * the table, and pins them with Auto Layout constraints. BindViewModel then localizes the title
 * and buttons and binds the buttons to the view model's commands, so it relies on the buttons
 * BuildLayout creates and must run after it. CreateItemView wraps a view found through the view
 * locator for each row item. Each control and binding is added to one CompositeDisposable that
 * Dispose releases.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs.File.RecentFiles;

namespace SerialDecodingViews
{
    public partial class RecentFilesWindow : NSWindow
    {
        const NSWindowStyle WindowStyle = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.DocModal;
        /// <summary>
        /// Looks up a view for each item view model's runtime type in CreateItemView.
        /// </summary>
        readonly IViewLocator viewLocator;

        readonly RecentFilesDialogViewModel
            viewModel;

        /// <summary>
        /// Owns every control and binding made here, so one Dispose call tears them all down.
        /// </summary>
        readonly CompositeDisposable
            disposables;

        static readonly nfloat edgeInset = 8;
        /// <summary>
        /// The same value drives both the table's intercell spacing and the padding added to each
        /// column width.
        /// </summary>
        static readonly nfloat cellSpacing = SpacingMetrics.LeadingInset;
        static readonly nfloat cellPadding = SpacingMetrics.LeadingInset;

        ThemedButton3 cancelButton;
        ThemedButton3 browseButton;
        ThemedView buttonBar;
        DataTableView<RecentFileItemViewModel> fileTable;

        static nfloat TableHeight => (nfloat)ConstantTable.a(182);

        /// <summary>
        /// ContentView is replaced first, so every later subview and constraint attaches to the
        /// themed view.
        /// </summary>
        void BuildLayout()
        {
            ContentView = new ThemedView
            {
                BackgroundTheme = (ThemeArgs)ConstantTable.a(14)
            };

            buttonBar = ControlFactory.MakeControl<ThemedView>(disposables, null, ConstantTable.a(5), false);

            buttonBar.BackgroundTheme = (ThemeArgs)ConstantTable.a(17);

            ContentView.AddSubview(buttonBar);

            cancelButton = ControlFactory.MakeButton(disposables, buttonBar, ConstantTable.a(5), false);

            browseButton = ControlFactory.MakeButton(disposables, buttonBar, ConstantTable.a(5), false);

            {
                // Both buttons share the top inset of 29 and the bottom inset from the table, with
                // equal widths; Cancel is anchored by its right edge and Browse by its left edge,
                // which places them at opposite ends of the bar.
                var barConstraints = new[]
                {
                    NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, buttonBar, NSLayoutAttribute.Top,
                        1, 29),
                    NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlSpacing),
                    NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, buttonBar, NSLayoutAttribute.Right, 1,
                        (nfloat)ConstantTable.a(75)),

                    NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, buttonBar, NSLayoutAttribute.Bottom, 1,
                        (nfloat)ConstantTable.a(75)),

                    NSLayoutConstraint.Create(browseButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, buttonBar, NSLayoutAttribute.Top, 1,
                        29),
                    NSLayoutConstraint.Create(browseButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlSpacing),

                    NSLayoutConstraint.Create(browseButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, buttonBar, NSLayoutAttribute.Left,
                        1, 29),

                    NSLayoutConstraint.Create(browseButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, buttonBar, NSLayoutAttribute.Bottom,
                        1, (nfloat)ConstantTable.a(75))
                };

                buttonBar.AddConstraints(barConstraints);
            }

            var scrollView = new ThemedScrollView
            {
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                AutohidesScrollers = true,
                Theme = (ThemeArgs)ConstantTable.a(14),
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            disposables.Add(scrollView);

            // TargetColumnCount is 5 and automatic row heights are on, so each row's height
            // follows its item views. The column width adds cellPadding on both sides of the
            // table's base width, so it grows by 2 × LeadingInset.
            fileTable = new DataTableView<RecentFileItemViewModel>(viewModel.RecentFileItems, CreateItemView, false)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                TargetColumnCount = 5,
                IntercellSpacing = new CGSize(cellSpacing, cellSpacing),
                ColumnWidth = (nfloat)ConstantTable.a(183) + 2 * cellPadding,
                UsesAutomaticRowHeights = true,
                ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None
            };

            // Setting DocumentView makes the table the scrolled content, so only a vertical
            // scroller appears when rows overflow.
            scrollView.DocumentView = fileTable;

            disposables.Add(fileTable);

            ContentView.AddSubview(buttonBar);

            ContentView.AddSubview(scrollView);

            var subviews = ContentView.Subviews;

            // Autoresizing masks are turned off for every direct subview so that only the
            // constraints added below position them and no mask-generated constraints conflict
            // with them.
            for (int index = 0; index < subviews.Length; index++)
            {
                subviews[index].TranslatesAutoresizingMaskIntoConstraints = false;
            }

            var contentView = ContentView;
            // The scroll view fills the space between the top inset of 8 and the top of the button
            // bar, with 8 on the left and none on the right. The bar is pinned to the bottom and
            // both sides at a fixed height.
            var layoutConstraints = new[]
            {

                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, buttonBar, NSLayoutAttribute.Top, 1,
                    0),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView,
                    NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView,
                    NSLayoutAttribute.Top, 1, edgeInset),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView,
                    NSLayoutAttribute.Left, 1, edgeInset),

                NSLayoutConstraint.Create(buttonBar, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, (nfloat)ConstantTable.a(45)),
                NSLayoutConstraint.Create(buttonBar, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView,
                    NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(buttonBar, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView,
                    NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(buttonBar, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView,
                    NSLayoutAttribute.Bottom, 1, 0)
            };

            contentView.AddConstraints(layoutConstraints);

            // The content height is TableHeight plus the same value used for the bar height. The
            // bar takes that extra part, and the 8-point top inset comes out of TableHeight, so
            // the scroll view ends up TableHeight − 8 tall.
            ContentView.AddConstraint(NSLayoutConstraint.Create(ContentView, NSLayoutAttribute.Height,
                NSLayoutRelation.Equal, 1, TableHeight + (nfloat)ConstantTable.a(45)));
        }

        void BindViewModel()
        {
            // Each localization and command binding returns a disposable, which is kept in
            // disposables so the link ends when the window is disposed.
            disposables.Add(CocoaLocalisationExtensions.Localize(this, () => Title, viewModel.TitleResourceString));

            disposables.Add(CommandBindingExtensions.BindCommand(cancelButton, viewModel.CloseCommand));

            disposables.Add(CocoaLocalisationExtensions.Localize(cancelButton, "CommonTerms.Cancel"));

            disposables.Add(CommandBindingExtensions.BindCommand(browseButton, viewModel.BrowseCommand));

            disposables.Add(CocoaLocalisationExtensions.Localize(browseButton, "LoadAndSave.Browse"));
        }

        /// <summary>
        /// Used by the table as its cell factory; it is called with each RecentFileItemViewModel
        /// from viewModel.RecentFileItems.
        /// </summary>
        NSView CreateItemView(RecentFileItemViewModel item)
        {
            NSView itemView;

            var container = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            itemView = viewLocator.CreateView(item.GetType(), item) as NSView;

            container.AddSubview(itemView);

            // The item view is pinned to the container's left, top and right edges. Its bottom may
            // sit above the container's bottom, so the view can be shorter than the row without
            // forcing a stretch.
            container.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(itemView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1,
                    0),
                NSLayoutConstraint.Create(itemView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, container, NSLayoutAttribute.Top, 1,
                    0),
                NSLayoutConstraint.Create(itemView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, container, NSLayoutAttribute.Right, 1,
                    0),
                NSLayoutConstraint.Create(itemView, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, container, NSLayoutAttribute.Bottom, 1,
                    0)
            });

            return container;
        }

        protected override void Dispose(bool disposing)
        {
            // Only an explicit dispose releases the managed disposables; the finalizer path skips
            // them and goes straight to the base class.
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
