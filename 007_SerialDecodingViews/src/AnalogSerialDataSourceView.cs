/*
 * Shows one analog data source as a name label over a single-row table of its channels. Both are
 * pinned edge to edge inside this view with constraints. The view model is read only at
 * construction: the name is copied into the label and the channel collection is handed to the
 * table. The label and the table are held in a CompositeDisposable, which Dispose(true) releases
 * before the base class is disposed.
 */
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;

namespace SerialDecodingViews
{
    /// <summary>
    /// A data source of the decoder being set up: its name above the channels it can read, one
    /// choice each.
    /// </summary>
    public class AnalogSerialDataSourceView : NSView
    {
        /// <summary>
        /// Owns the subviews, so they are disposed with this view. The finalizer path does not
        /// touch them.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public AnalogSerialDataSourceView(AnalogSerialDataSourceViewModel viewModel)
        {
            // Turned off so that the view is sized by constraints, not by an autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            // The name is copied once, so later changes to viewModel.Name are not shown.
            var nameLabel = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium,
                StringValue = viewModel.Name
            };
            disposables.Add(nameLabel);
            AddSubview(nameLabel);

            // TargetColumnCount equals the channel count, giving one column per channel side by
            // side in one row. For example, 4 channels give 4 columns, separated by 5 points
            // horizontally. The count is read only once.
            var channels = new DataTableView<SerialDecodingDataSourceItemViewModel>(viewModel.Channels, null, false)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                RowHeight = 22,
                TargetColumnCount = viewModel.Channels.Count,
                IntercellSpacing = new CGSize(5, 0),
                ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None
            };
            disposables.Add(channels);
            AddSubview(channels);

            // The label is at the top and is 20 points high. The table starts 5 points below it,
            // is 22 points high (one RowHeight) and reaches the bottom. Together they fix the
            // view's height at 20 + 5 + 22 = 47 points. Both span the full width.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20),
                NSLayoutConstraint.Create(channels, NSLayoutAttribute.Top, NSLayoutRelation.Equal, nameLabel, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(channels, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(channels, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(channels, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(channels, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22)
            });
        }

        protected override void Dispose(bool disposing)
        {
            // Only the disposing path releases the subviews.
            if (disposing)
                disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
