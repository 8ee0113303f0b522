/*
 * Builds the scrolling body of the maths library options panel. Two channel tables, a label and an
 * info button sit in a ResizableView, which becomes the document view of a ThemedScrollView. Each
 * control made here is added to this.disposables. DataReloaded on the loaded-channels table calls
 * UpdateLoadedState, which works with the spacing and margin constraints saved in fields here.
 */
using AppKit;
using Velbebex.Common.Types.Collections;
using Velbebex.ViewModels.MathsChannels;

namespace SerialDecodingViews
{
    public partial class MathLibraryOptionsPanelView
    {
        /// <summary>
        /// The library's channels, then the label, info button and table of the loaded channels,
        /// in one scrolling body. The gaps of that column and its right margin are the ones
        /// UpdateLoadedState collapses while nothing is loaded.
        /// </summary>
        ThemedScrollView CreateScrollView()
        {
            var collections = this.viewModel.MathChannelCollectionsViewModel;

            // bodyView must exist before CreateChannelTable runs, because that method adds each
            // table to it.
            this.bodyView = new ResizableView() { TranslatesAutoresizingMaskIntoConstraints = false };
            this.disposables.Add(this.bodyView);

            this.libraryTable = this.CreateChannelTable(collections.LibraryMathChannels);

            this.libraryLoadedLabel = ControlFactory.MakeLabel(this.disposables, this.bodyView, false);

            this.infoButton = new InfoPopoverButton() { TranslatesAutoresizingMaskIntoConstraints = false };
            this.disposables.Add(this.infoButton);
            this.bodyView.AddSubview(this.infoButton);

            this.loadedChannelsTable = this.CreateChannelTable(collections.LoadedMathChannels);
            // Each reload of the loaded channels runs UpdateLoadedState again, so the layout
            // follows whether anything is loaded.
            this.loadedChannelsTable.DataReloaded += this.UpdateLoadedState;

            // Stacks the two tables with the label between them and keeps the returned spacing
            // constraints in a field. The info button is not in this list and is placed separately
            // below.
            this.columnSpacings = ControlFactory.BuildSectionConstraints(this.bodyView, new NSView[] { this.libraryTable, this.libraryLoadedLabel, this.loadedChannelsTable });
            // Puts the info button on the label's line, at the body's right edge.
            this.bodyView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.infoButton, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this.libraryLoadedLabel, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(this.infoButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.bodyView, NSLayoutAttribute.Right, 1, 0),
            });

            // Scrolls vertically only. The body's width is tied to the scroll view, leaving
            // nothing to scroll sideways.
            var result = new ThemedScrollView()
            {
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                AutohidesScrollers = true,
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            this.disposables.Add(result);

            // Kept in a field so the right margin, which starts at 0, can be changed later.
            this.rightMarginConstraint = NSLayoutConstraint.Create(result, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.bodyView, NSLayoutAttribute.Right, 1, 0);
            result.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.bodyView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, result, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this.bodyView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, result, NSLayoutAttribute.Left, 1, 0),
                this.rightMarginConstraint
            });
            result.DocumentView = this.bodyView;

            return result;
        }

        /// <summary>
        /// Creates a table over the given synchronized collection, registers it for disposal, adds
        /// it to bodyView and returns it for the caller to constrain.
        /// </summary>
        DataTableView<MathLibraryChannelViewModel> CreateChannelTable(ISynchronizedCollection<MathLibraryChannelViewModel> channels)
        {
            // Each row's view comes from a factory built on the view locator. Rows are 10 points
            // taller than a small up-down group.
            var table = new DataTableView<MathLibraryChannelViewModel>(channels, CreateViewFactory(this.viewLocator), false)
            {
                RowHeight = UpDownGroupMetrics.SmallHeight + 10,
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            this.disposables.Add(table);
            this.bodyView.AddSubview(table);
            return table;
        }
    }
}
