/*
 * Builds a macOS panel for configuring serial decoding: a vertical stack holding one child view
 * per analog data source, with a two-column table of advanced options pinned below it. The
 * constructor lays out both controls, then subscribes to the view model's data-source collection,
 * then adds views for the sources already present. Collection changes are moved onto the main
 * thread and turned into added or removed child views, which are tracked in a dictionary keyed by
 * source. The event unsubscription, the created child views and the table are gathered in one
 * composite disposable that is released when the view is disposed.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public class SerialDecodingConfigView : NSView
    {
        /// <summary>
        /// Resolved during field initialisation, before the constructor body runs, so both are
        /// ready for BuildLayout and for the collection handler.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly SerialDecodingConfigurationViewModel viewModel;
        private readonly float spacing = ConstantTable.c(19);
        /// <summary>
        /// Set in the constructor as a multiple of spacing and subtracted from the table's left
        /// inset, so a positive value places the table left of the stack's edge.
        /// </summary>
        private readonly float optionsIndent;
        private readonly float inset = (float)SpacingMetrics.TrailingInset;
        /// <summary>
        /// Maps each source to its view so removal can find the right subview; adding the same
        /// source instance twice makes Dictionary.Add throw.
        /// </summary>
        private readonly Dictionary<AnalogSerialDataSourceViewModel, NSView> dataSourceViews = new Dictionary<AnalogSerialDataSourceViewModel, NSView>();
        private NSStackView dataSourcesStack;
        private DataTableView<AdvancedOptionViewModelBase> optionsTable;

        public SerialDecodingConfigView(SerialDecodingConfigurationViewModel viewModel)
        {
            this.viewModel = viewModel;
            optionsIndent = ConstantTable.c(22) * spacing;
            // Layout must come first because AddDataSourceView adds to dataSourcesStack, which
            // exists only after BuildLayout has run.
            BuildLayout();
            SubscribeToDataSources();
            AddExistingDataSources();
        }

        private void SubscribeToDataSources()
        {
            viewModel.DataSources.CollectionChanged += OnDataSourcesChanged;
            // Wrapping the unsubscription in a disposable means disposing this view detaches the
            // handler along with everything else.
            disposables.Add(Disposable.Create(() => viewModel.DataSources.CollectionChanged -= OnDataSourcesChanged));
        }

        private void OnDataSourcesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The event may be raised on any thread, so all view changes are queued onto the main
            // thread, where AppKit requires them.
            synchronizer.InvokeOnMainThread(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems == null)
                            return;

                        // OfType skips any new item that is not an analog data source.
                        foreach (var item in e.NewItems.OfType<AnalogSerialDataSourceViewModel>())
                        {
                            AddDataSourceView(item);
                        }

                        return;
                    case NotifyCollectionChangedAction.Remove:
                    case NotifyCollectionChangedAction.Reset:
                        // Reset carries no OldItems, so every tracked source is removed. ToArray
                        // takes a snapshot because RemoveDataSourceView changes the dictionary,
                        // which would break enumeration over the live key collection.
                        var removed = e.Action == NotifyCollectionChangedAction.Reset
                            ? dataSourceViews.Keys.ToArray()
                            : e.OldItems?.OfType<AnalogSerialDataSourceViewModel>().ToArray();

                        // A Remove event without OldItems leaves the views unchanged.
                        if (removed == null)
                            return;

                        for (var i = 0; i < removed.Length; i++)
                        {
                            var item = removed[i];
                            RemoveDataSourceView(item);
                        }

                        return;

                    // Replace and Move reach this branch and change no views.
                    default:
                        return;
                }
            });
        }

        private void AddDataSourceView(AnalogSerialDataSourceViewModel dataSource)
        {
            // The locator picks the view from the source's runtime type and passes the source to
            // it.
            var view = viewLocator.CreateView(dataSource.GetType(), dataSource) as NSView;
            dataSourceViews.Add(dataSource, view);
            dataSourcesStack.AddArrangedSubview(view);

            // Pinning both edges stretches each child to the stack's full width, which left
            // alignment alone would not do.
            dataSourcesStack.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, dataSourcesStack, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, dataSourcesStack, NSLayoutAttribute.Right, 1, 0)
            });
            // Views still present when this view is disposed are released here.
            disposables.Add(view);
        }

        private void RemoveDataSourceView(AnalogSerialDataSourceViewModel dataSource)
        {
            if (!dataSourceViews.TryGetValue(dataSource, out NSView view))
                return;

            // RemoveArrangedSubview only takes the view out of the arrangement;
            // RemoveFromSuperview also removes it from the hierarchy.
            dataSourcesStack.RemoveArrangedSubview(view);
            view.RemoveFromSuperview();
            dataSourceViews.Remove(dataSource);
            view.Dispose();
        }

        public void BuildLayout()
        {
            // Switches the view to Auto Layout, with its width fixed to the default size while its
            // height follows its content.
            TranslatesAutoresizingMaskIntoConstraints = false;

            AddConstraint(NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, (nfloat)ViewSizes.DefaultSize.Width));
            // Both controls are created before any constraint is added, because the table's top
            // constraint refers to the stack.
            CreateStackView();
            CreateOptionsTable();
            LayoutStackView();
            LayoutOptionsTable();
        }

        private void CreateStackView()
        {
            // With DetachesHiddenViews off, hidden children keep their place in the stack.
            dataSourcesStack = new NSStackView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Distribution = NSStackViewDistribution.Fill,
                Alignment = NSLayoutAttribute.Left,
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Spacing = ConstantTable.a(19),
                DetachesHiddenViews = false
            };

            AddSubview(dataSourcesStack);
        }

        private void AddExistingDataSources()
        {
            foreach (var item in viewModel.DataSources)
            {
                AddDataSourceView(item);
            }
        }

        private void LayoutStackView()
        {
            var t = this;
            // The stack is inset on its left and top and flush on its right. It has no bottom
            // constraint, so its height follows its children and the table fills the space below.
            t.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(dataSourcesStack, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, inset),
                NSLayoutConstraint.Create(dataSourcesStack, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, inset),
                NSLayoutConstraint.Create(dataSourcesStack, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0)
            });
        }

        private void CreateOptionsTable()
        {
            // Column width is a constant width minus the left inset and the intercell spacing,
            // divided by a constant. An autoresizing style of None keeps the columns at that
            // width.
            optionsTable = new DataTableView<AdvancedOptionViewModelBase>(viewModel.AdvancedOptions, null, false)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ColumnWidth = (ConstantTable.c(25) - inset - spacing) / ConstantTable.c(10),
                RowHeight = ConstantTable.a(45),
                TargetColumnCount = 2,
                IntercellSpacing = new CGSize(spacing, ConstantTable.c(26)),
                ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None
            };

            AddSubview(optionsTable);
            disposables.Add(optionsTable);
        }

        private void LayoutOptionsTable()
        {
            var t = this;
            // The top is tied to the stack's bottom plus a gap and the bottom to this view's
            // bottom, so the table takes the remaining height.
            t.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(optionsTable, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, inset - optionsIndent),
                NSLayoutConstraint.Create(optionsTable, NSLayoutAttribute.Top, NSLayoutRelation.Equal, dataSourcesStack, NSLayoutAttribute.Bottom, 1, ConstantTable.a(24)),
                NSLayoutConstraint.Create(optionsTable, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(optionsTable, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        protected override void Dispose(bool disposing)
        {
            // Managed disposables are released only on an explicit Dispose, not on the finalizer
            // path.
            if (disposing)
                disposables.Dispose();

            base.Dispose(disposing);
        }
    }
}
