/*
 * Builds a titled panel that lays out the view model's Instruments items as a grid of fixed-size
 * cells inside ContentView. The constructor stores the view model and runs Layout once. Layout
 * creates the table, adds it to ContentView, pins it with Auto Layout and binds the title text to
 * the current language. The table and the title subscription share one CompositeDisposable, which
 * Dispose releases only when disposing is true.
 */
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Instruments;
using Velbebex.ViewModels.OptionsPanel;

namespace SerialDecodingViews
{
    internal sealed class InstrumentsPanelView : ThemedTextView
    {
        private readonly InstrumentsOptionsPanelViewModel _viewModel;
        /// <summary>
        /// Holds the table and the title localization subscription so that one Dispose call
        /// releases both.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        public InstrumentsPanelView(InstrumentsOptionsPanelViewModel viewModel)
        {
            _viewModel = viewModel;

            Layout();
        }

        private void Layout()
        {
            // Auto Layout constraints, not the autoresizing mask, decide where this view goes.
            TranslatesAutoresizingMaskIntoConstraints = false;


            // Each cell is 100 by 100 points with 10 points between cells, aiming for three
            // columns. Column autoresizing is off so that columns keep their 100-point width.
            DataTableView<InstrumentsSelectionItemViewModel> tableView = new DataTableView<InstrumentsSelectionItemViewModel>(_viewModel.Instruments, null, false)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ColumnWidth = 100,
                RowHeight = 100,
                TargetColumnCount = 3,
                IntercellSpacing = new CGSize(10, 10),
                ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None
            };
            ContentView.AddSubview(tableView);

            // Owning the table here means that disposing the panel also disposes the table.
            _disposable.Add(tableView);

            // TitleText follows the current language and is updated when it changes.
            _disposable.Add(this.Localize(() => TitleText, "Toolbars.Instruments.Label"));

            // The left, top and right edges sit at fixed SpacingMetrics offsets from ContentView.
            // The bottom uses LessThanOrEqual, so the table may end above ContentView's bottom
            // edge but never below it.
            AddConstraints(
                NSLayoutConstraint.Create(
                    tableView,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    ContentView,
                    NSLayoutAttribute.Left,
                    1.0F,
                    SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create(
                    tableView,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    ContentView,
                    NSLayoutAttribute.Top,
                    1.0F,
                    SpacingMetrics.BottomInset),
                NSLayoutConstraint.Create(
                    tableView,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    ContentView,
                    NSLayoutAttribute.Right,
                    1.0F,
                    SpacingMetrics.Column1Offset),
                NSLayoutConstraint.Create(
                    tableView,
                    NSLayoutAttribute.Bottom,
                    NSLayoutRelation.LessThanOrEqual,
                    ContentView,
                    NSLayoutAttribute.Bottom,
                    1.0F,
                    0.0F));


            // An AppKit view has a Layer only when it is layer-backed, so this must come before
            // Layer.BackgroundColor is set.
            tableView.WantsLayer = true;
            tableView.Layer.BackgroundColor = ThemeColorExtensions.ToCGColorFromNSColor(NSColor.Red);
        }


        protected override void Dispose(bool disposing)
        {
            // Managed subscriptions are released only on explicit disposal. The finalizer path
            // skips straight to the base class.
            if (disposing)
            {
                _disposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
