/*
 * Builds an AppKit panel with a localized label above a two-column table of software filter
 * choices, and a themed button view for one filter choice. SoftwareFilterSelectionView gives the
 * view model's SoftwareFilters collection to a DataTableView. SoftwareFilterSelectionItemView
 * wraps one item view model: its button runs the item's select command and is recolored whenever
 * the item's IsSelected value is reported. Each view collects its controls and bindings in its own
 * CompositeDisposable, which is disposed together with the view.
 */
using System;
using AppKit;
using Foundation;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services;
using Velbebex.MVVM.Cocoa;
using Velbebex.GarraRio;
using System.Reactive.Linq;
using Velbebex.Services.Themes;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Definitions;
using System.Reactive.Disposables;
using Velbebex.ViewModels.ChannelOptions.Probes;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options;

namespace SerialDecodingViews
{
    public class SoftwareFilterSelectionItemView : NSView
    {
        private readonly SoftwareFilterSelectionItemViewModel _selectionItemViewModel;
        private ThemedButton3 _filterMenu;
        /// <summary>
        /// Holds the button and both bindings, so disposing it stops the command binding and the
        /// IsSelected handler together.
        /// </summary>
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

        public SoftwareFilterSelectionItemView(SoftwareFilterSelectionItemViewModel selectionItemViewModel)
        {
            _selectionItemViewModel = selectionItemViewModel;

            // SetupView must run before BindViewModel, because the bindings use _filterMenu, which
            // is null until SetupView creates it.
            SetupView();
            BindViewModel();
            // Called only after the bindings exist, so anything it raises reaches
            // OnIsSelectedChanged.
            _selectionItemViewModel.Invalidate();
        }

        private void SetupView()
        {
            // The title is read once here and is not bound. Long filter names are cut in the
            // middle rather than wrapped.
            _filterMenu = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = _selectionItemViewModel.SoftwareFilterAsText,
                IsCompact = true,
                TextPadding = (float)Fonts.ExtraSmall,
                TruncatesTail = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle
            };
            // Registered so the button is disposed with this view.
            _subscriptions.Add(_filterMenu);

            AddSubview(_filterMenu);

            // All four edges are pinned with zero offset, so the button fills the item view
            // exactly.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_filterMenu, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_filterMenu, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_filterMenu, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_filterMenu, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        private void BindViewModel()
        {
            // A click on the button runs SelectSoftwareFilterCommand. The binding's disposable is
            // kept so it can be released on dispose.
            _subscriptions.Add(_filterMenu.BindCommand(_selectionItemViewModel.SelectSoftwareFilterCommand));
            
            // Passes IsSelected to OnIsSelectedChanged when it is reported as changed. The
            // returned handle detaches the handler when disposed.
            _subscriptions.Add(_selectionItemViewModel.AttachMethodUp
                (() => _selectionItemViewModel.IsSelected, OnIsSelectedChanged));
        }

        /// <summary>
        /// Changes only the button's theme colors. Selected uses FilterMenuSelectedBrush with
        /// Background1 text, and deselected uses the two deselected brushes.
        /// </summary>
        private void OnIsSelectedChanged(bool isSelected)
        {
            if (isSelected)
            {
                _filterMenu.BackgroundTheme = ThemeArgs.FilterMenuSelectedBrush;
                _filterMenu.TextTheme = ThemeArgs.Background1;
            }
            else
            {
                _filterMenu.BackgroundTheme = ThemeArgs.FilterMenuDeselectedBrush;
                _filterMenu.TextTheme = ThemeArgs.FilterMenuDeselectedTextBrush;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Runs only on an explicit dispose. On the finalizer path, only the base class
                // cleans up.
                _subscriptions.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class SoftwareFilterSelectionView : NSView
    {
        private readonly SoftwareFilterSelectionOptionViewModel _viewModel;
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Used as the gap between cells in both directions, and halved to offset the table's side
        /// edges.
        /// </summary>
        private readonly nfloat _tableItemSpacing = 4;

        public SoftwareFilterSelectionView(SoftwareFilterSelectionOptionViewModel viewModel)
        {
            _viewModel = viewModel;
            
            SetupView();
        }

        private void SetupView()
        {
            var labelTextView = ControlFactory.MakeLabel(_subscriptions, this, false);
            // Sets the label text from the "Probes.SoftwareFilter" key. The registration is kept
            // with this view's disposables.
            ControlFactory.LocalizeTextField(labelTextView, "Probes.SoftwareFilter", _subscriptions);
            
            // Rows are 22 points high and laid out in two columns. Column widths are not resized
            // automatically.
            var softwareFiltersTableView = new DataTableView<SoftwareFilterSelectionItemViewModel>
                (_viewModel.SoftwareFilters, null, false)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                RowHeight = 22,
                TargetColumnCount = 2,
                IntercellSpacing = new CoreGraphics.CGSize(_tableItemSpacing, _tableItemSpacing),
                ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None,
            };
            
            _subscriptions.Add(softwareFiltersTableView);
            
            AddSubview(softwareFiltersTableView);
            
            // With a spacing of 4, the table starts 5 points below the label and extends 2 points
            // past this view on both the left and the right. This lets the half-gap at the outer
            // cell edges fall outside the view.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(labelTextView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(labelTextView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(labelTextView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(softwareFiltersTableView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, labelTextView, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(softwareFiltersTableView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, (0 - (_tableItemSpacing / 2))),
                NSLayoutConstraint.Create(softwareFiltersTableView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, (0 + (_tableItemSpacing / 2))),
                NSLayoutConstraint.Create(softwareFiltersTableView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the table and the label's localization registration before the base
                // class disposes the view.
                _subscriptions.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
