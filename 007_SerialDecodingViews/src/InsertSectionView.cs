/*
 * Builds a section of insertable-item views laid out in rows of ColumnCount, with a localized
 * title label tied to the grid by constraints. The constructor flattens the section's groups into
 * one item sequence, gets the view locator from the IoC container, builds the whole layout and
 * then binds the title. Everything built here (labels, item views and bindings) goes into one
 * CompositeDisposable, which Dispose releases with the view.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;


namespace SerialDecodingViews;

public class InsertSectionView : AppKit.NSStackView
{
    /// <summary>
    /// Collects the title label resources, its localization binding and every item view, so one
    /// Dispose call releases them all.
    /// </summary>
    private readonly CompositeDisposable disposables = new CompositeDisposable();
    private readonly InsertSectionViewModel viewModel;
    private readonly IViewLocator viewLocator;
    /// <summary>
    /// A deferred SelectMany over every group's InsertableItems, flattened in group order; it is
    /// enumerated once, in BuildItemRows.
    /// </summary>
    private readonly IEnumerable<ViewModelBase> items;
    private AppKit.NSStackView itemsStackView;
    private ThemedTextField2 titleLabel;

    /// <summary>
    /// Read only during construction, so later changes do not reflow the rows, even from an object
    /// initializer, which runs after the constructor. It must be positive, because zero makes i %
    /// ColumnCount throw DivideByZeroException.
    /// </summary>
    public int ColumnCount = 8;

    [IoCConstructor]
    public InsertSectionView(InsertSectionViewModel viewModel)
    {
        this.viewModel = viewModel;
        viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        items = viewModel.Items.SelectMany(i => i.InsertableItems);
        // BuildLayout must run before BindTitle, because it creates the titleLabel that the
        // binding uses.
        BuildLayout();
        BindTitle();
    }

    private void BuildLayout()
    {
        titleLabel = ControlFactory.MakeLabel(disposables, this, false);

        BuildItemRows();

        // Places the title's top 10 points from the bottom of the item grid, and matches its left
        // and right edges to this view's.
        AddConstraints(new[]
        {
            AppKit.NSLayoutConstraint.Create(titleLabel, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, itemsStackView,
                AppKit.NSLayoutAttribute.Bottom, 1, 10),
        });
        AddConstraints(new[]
        {
            AppKit.NSLayoutConstraint.Create(titleLabel, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, this,
                AppKit.NSLayoutAttribute.Left, 1, 0),
            AppKit.NSLayoutConstraint.Create(titleLabel, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, this,
                AppKit.NSLayoutAttribute.Right, 1, 0),
        });
    }

    private void BuildItemRows()
    {
        itemsStackView = new AppKit.NSStackView
        {
            Orientation = AppKit.NSUserInterfaceLayoutOrientation.Vertical,
            Spacing = 3,
        };
        
        // Holds the row started before the current one, so each new row can be constrained against
        // it.
        AppKit.NSView? nsStackView = null;
        AppKit.NSStackView? rowStackView = null;
        var i = 0;
        foreach (var item in items)
        {
            // A new row starts every ColumnCount items. With 19 items and 8 columns, rows start at
            // i = 0, 8 and 16, giving rows of 8, 8 and 3 items.
            if (i % ColumnCount == 0)
            {
                rowStackView = new AppKit.NSStackView
                {
                    Orientation = AppKit.NSUserInterfaceLayoutOrientation.Horizontal,
                    Alignment = AppKit.NSLayoutAttribute.Bottom,
                    Spacing = 3,
                };
                
                itemsStackView.AddArrangedSubview(rowStackView);
                var container = rowStackView;
                itemsStackView.AddConstraints(new[]
                {
                    AppKit.NSLayoutConstraint.Create(rowStackView, AppKit.NSLayoutAttribute.Left,
                        AppKit.NSLayoutRelation.Equal, itemsStackView, AppKit.NSLayoutAttribute.Left, 1, 0),
                    AppKit.NSLayoutConstraint.Create(rowStackView, AppKit.NSLayoutAttribute.Right,
                        AppKit.NSLayoutRelation.Equal, itemsStackView, AppKit.NSLayoutAttribute.Right, 1, 0),
                });

                // The first row has nothing before it. Each later row ties the previous row's top
                // to the new row's bottom with a 10-point constant.
                if (nsStackView is not null)
                {
                    AddConstraint(AppKit.NSLayoutConstraint.Create(nsStackView, AppKit.NSLayoutAttribute.Top,
                        AppKit.NSLayoutRelation.Equal, container, AppKit.NSLayoutAttribute.Bottom, 1, 10));
                }

                nsStackView = container;
            }
            
            // Only guards the nullable. With a positive ColumnCount the first item always creates
            // a row, so no item is skipped here.
            if (rowStackView is null)
                continue;

            // Empty placeholders get their own view with no view model. Any other item gets
            // whatever view the locator gives for its runtime type, cast with as, so a result that
            // is not an NSView becomes null. Both kinds receive Collapsible == false as their
            // flag.
            var view = item is EmptyInsertableItemViewModel
                ? new EmptyInsertableItemView(null, viewModel.Collapsible == false)
                : viewLocator.CreateView(item.GetType(), item, viewModel.Collapsible == false) as AppKit.NSView;

            // Each item view belongs to this section and is disposed along with it.
            disposables.Add(view);

            // Pins each item's top and bottom to its row, so all items in a row share the row's
            // height.
            AddConstraints(new[]
            {
                AppKit.NSLayoutConstraint.Create(view, AppKit.NSLayoutAttribute.Bottom,
                    AppKit.NSLayoutRelation.Equal, rowStackView, AppKit.NSLayoutAttribute.Bottom, 1, 0),
                AppKit.NSLayoutConstraint.Create(view, AppKit.NSLayoutAttribute.Top,
                    AppKit.NSLayoutRelation.Equal, rowStackView, AppKit.NSLayoutAttribute.Top, 1, 0),
            });
            
            rowStackView.AddArrangedSubview(view);

            // Advanced only for items that were placed, so row breaks follow the count of placed
            // views.
            i += 1;
        }

        AddArrangedSubview(itemsStackView);
        // Stretches the grid to this view's full width.
        AddConstraints(new[]
        {
            AppKit.NSLayoutConstraint.Create(itemsStackView, AppKit.NSLayoutAttribute.Left,
                AppKit.NSLayoutRelation.Equal, this, AppKit.NSLayoutAttribute.Left, 1, 0),
            AppKit.NSLayoutConstraint.Create(itemsStackView, AppKit.NSLayoutAttribute.Right,
                AppKit.NSLayoutRelation.Equal, this, AppKit.NSLayoutAttribute.Right, 1, 0),
        });
    }

    private void BindTitle() => disposables.Add(titleLabel.Localize(() => titleLabel.StringValue, viewModel.TitleResourceId));

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Releases the bindings and item views before the base teardown.
            disposables.Dispose();
        }
        base.Dispose(disposing);
    }
}
