/*
 * Shows one insertable item as a fixed-size button whose title is localized from the view model
 * and whose click runs the view model's Insert command. Both constructors build the layout, bind,
 * and then call Invalidate on the view model. They differ only in isTopLevelItem, which the IoC
 * constructor leaves false. The bindings are held in a CompositeDisposable that is released once,
 * on the first Dispose.
 */
#nullable enable
using System.Reactive.Disposables;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

namespace SerialDecodingViews;

public class InsertableItemView : AppKit.NSView
{
    private readonly CompositeDisposable disposables = new CompositeDisposable();
    private readonly InsertableItemViewModel viewModel;
    private readonly bool isTopLevelItem;
    private ThemedButton3 button;
    private bool isDisposed;
    
    /// <summary>
    /// Used by the IoC container. isTopLevelItem stays false here, so the view is 80 wide.
    /// </summary>
    [IoCConstructor]
    public InsertableItemView(InsertableItemViewModel vm)
    {
        viewModel = vm;
        BuildLayout();
        BindViewModel();
        viewModel.Invalidate();
    }

    public InsertableItemView(InsertableItemViewModel vm, bool isTopLevelItem)
    {
        viewModel = vm;
        // This must be set before BuildLayout, which reads it to choose the width.
        this.isTopLevelItem = isTopLevelItem;
        BuildLayout();
        BindViewModel();
        viewModel.Invalidate();
    }

    private void BuildLayout()
    {
        button = ControlFactory.MakeTextCroppingButton(disposables, this);
        TranslatesAutoresizingMaskIntoConstraints = false;
        ViewLayoutHelpers.PinToEdges(button, this);
        // Sets a fixed size of 19 tall, and 100 wide for top-level items or 80 otherwise.
        AddConstraints(new[]
        {
            AppKit.NSLayoutConstraint.Create(this, AppKit.NSLayoutAttribute.Width, AppKit.NSLayoutRelation.Equal, 1,
                isTopLevelItem ? 100 : 80),
            AppKit.NSLayoutConstraint.Create(this, AppKit.NSLayoutAttribute.Height,
                AppKit.NSLayoutRelation.Equal, 1, 19),
        });
    }
    
    private void BindViewModel()
    {
        disposables.Add(button.Localize(() => button.Title, viewModel.DisplayedTextResourceId));
        disposables.Add(CommandBindingExtensions.BindCommand(button, viewModel.Insert));
    }

    protected override void Dispose(bool disposing)
    {
        // Repeated Dispose calls return here, so the disposables and the base class are disposed
        // only once.
        if (isDisposed) 
            return;

        isDisposed = true;

        if (disposing)
            disposables.Dispose();
        
        base.Dispose(disposing);
    }
}
