/*
 * Builds and runs a document-modal AppKit window that lists probe mismatches from a
 * ProbeMismatchDialogViewModel in a scrolling table under two column titles, with a checkbox and
 * two command buttons in a bottom bar. BuildContent creates every control and its Auto Layout
 * constraints. BindControls then wires the checkbox, buttons and localized texts to the view
 * model, so it must run after BuildContent has filled the control fields. Every binding and owned
 * view goes into one CompositeDisposable, which Dispose releases together. ClosingHandler turns a
 * window close into a single Cancel command.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;

namespace SerialDecodingViews
{
    public partial class ProbeMismatchWindow : NSWindow
    {
        /// <summary>
        /// Supplies the item list, the ShowOnlyForBncProbes flag and the Run and Cancel commands.
        /// BuildContent reads its list, so it must be set before the content is built.
        /// </summary>
        private readonly ProbeMismatchDialogViewModel _viewModel;
        
        /// <summary>
        /// A titled, closable window that is shown attached to a parent window rather than
        /// free-floating.
        /// </summary>
        private const NSWindowStyle WindowStyle = NSWindowStyle.Closable
            | NSWindowStyle.Titled |
            NSWindowStyle.DocModal;
        
        /// <summary>
        /// Holds the bottom bar, the table and every binding subscription, so a single Dispose
        /// releases all of them when the window goes away.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        
        private NSButton _onlyShowDialogForBNCProbesCheckbox;
        private ThemedButton3 _okButton;
        private ThemedButton3 _cancelButton;
        private ThemedTextField2 _rightColumnTitle;
        private ThemedTextField2 _leftColumnTitle;
        /// <summary>
        /// Shows _viewModel.MismatchItemList, one row per mismatch item.
        /// </summary>
        private DataTableView<ProbeMismatchItemViewModel> _mainTableView;
        
        private readonly IViewLocator _viewLocator;
        
        /// <summary>
        /// Sets up the view tree top to bottom: two column titles, then the scrolling table, then
        /// the bottom bar. Controls are positioned only by constraints, which is why each one turns
        /// off autoresizing-mask translation.
        /// </summary>
        private void BuildContent()
        {
            ContentView = new ThemedView { BackgroundTheme = ThemeArgs.Sidebar };

            var bottomView = new ThemedView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundTheme = ThemeArgs.Toolbar
            };

            // The factory creates the checkbox with the bottom bar and the disposables, but it is
            // still added to the bar explicitly below.
            _onlyShowDialogForBNCProbesCheckbox = ControlFactory.MakeCheckBoxButton(_disposables, bottomView);

            _okButton = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            _cancelButton = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            bottomView.AddSubview(_onlyShowDialogForBNCProbesCheckbox);
            bottomView.AddSubview(_okButton);
            bottomView.AddSubview(_cancelButton);

            // Cancel sits on the right edge and OK sits just left of Cancel, and both get the same
            // fixed width and height. OK's left edge may not pass the checkbox's left edge, so the
            // checkbox keeps its place on the left when the bar is narrow.
            bottomView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_onlyShowDialogForBNCProbesCheckbox, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    bottomView, NSLayoutAttribute.Left, 1, (nfloat)ConstantTable.c(82)),
                NSLayoutConstraint.Create(_onlyShowDialogForBNCProbesCheckbox, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal,
                    bottomView, NSLayoutAttribute.CenterY, 1, 0),

                NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    bottomView, NSLayoutAttribute.Right, 1, (nfloat)ConstantTable.c(83)),
                NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    bottomView, NSLayoutAttribute.Top, 1, (nfloat)ConstantTable.c(82)),
                NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    bottomView, NSLayoutAttribute.Bottom, 1, (nfloat)ConstantTable.c(83)),
                NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal,
                    1, (nfloat)ConstantTable.c(84) * LayoutMetrics.ControlSpacing),
                NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
                    1, ConstantTable.a(5)),

                NSLayoutConstraint.Create(_okButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    _cancelButton, NSLayoutAttribute.Left, 1, (nfloat)ConstantTable.c(83)),
                NSLayoutConstraint.Create(_okButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    bottomView, NSLayoutAttribute.Top, 1, (nfloat)ConstantTable.c(82)),
                NSLayoutConstraint.Create(_okButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    bottomView, NSLayoutAttribute.Bottom, 1, (nfloat)ConstantTable.c(83)),
                NSLayoutConstraint.Create(_okButton, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual,
                    _onlyShowDialogForBNCProbesCheckbox, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_okButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
                    1, ConstantTable.a(5)),
                NSLayoutConstraint.Create(_okButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal,
                    1, (nfloat)ConstantTable.c(84) * LayoutMetrics.ControlSpacing)
            });

            // The bottom bar is tracked for disposal together with the other owned views.
            _disposables.Add(bottomView);

            ContentView.AddSubview(bottomView);

            _leftColumnTitle = new ThemedTextField2
            {
                Enabled         = true,
                Editable        = false,
                Bezeled         = false,
                Bordered        = false,
                DrawsBackground = false,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Alignment       = NSTextAlignment.Center
            };

            _rightColumnTitle = new ThemedTextField2
            {
                Enabled         = true,
                Editable        = false,
                Bezeled         = false,
                Bordered        = false,
                DrawsBackground = false,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Alignment       = NSTextAlignment.Center
            };

            ContentView.AddSubview(_leftColumnTitle);
            ContentView.AddSubview(_rightColumnTitle);

            // RowHeight uses the same ConstantTable.a(9) value that the scroll view height formula
            // below multiplies, so the visible height matches whole rows.
            _mainTableView =
                new DataTableView<ProbeMismatchItemViewModel>(
                    _viewModel.MismatchItemList, null, false)
                {
                    TranslatesAutoresizingMaskIntoConstraints = false,
                    
                    RowHeight = ConstantTable.a(9),
                    
                    TargetColumnCount = 1,
                    
                    IntercellSpacing = new CGSize(
                        ConstantTable.c(12), 
                        ConstantTable.c(12)),
                    
                    WantsLayer = true
                };

            // Setting WantsLayer in the initializer gives the table a backing layer, and only then
            // can its background be set to the sidebar theme colour here.
            _mainTableView.Layer.BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.Sidebar).CGColor;

            _disposables.Add(_mainTableView);
            
            var scrollView = new ThemedScrollView
            {
                HasVerticalScroller         = true,
                HasHorizontalScroller       = false,
                AutohidesScrollers          = true,
                TranslatesAutoresizingMaskIntoConstraints = false,
                AutoresizingMask            = NSViewResizingMask.HeightSizable
            };

            // The table becomes the scroll view's content, so rows beyond the visible height are
            // reached by vertical scrolling.
            scrollView.DocumentView = _mainTableView;

            ContentView.AddSubview(scrollView);
            // The two titles split the width at the table's horizontal centre, which lines them up
            // over the table's two halves. The scroll view height is min(4, item count) × row
            // height: 2 items give 2 rows with no scrolling, 10 items give 4 rows plus a scroller,
            // and 0 items give a height of 0. The count is read only once here, so later changes
            // to the list do not resize the window.
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_leftColumnTitle, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_leftColumnTitle, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Left, 1, ConstantTable.a(184)),
                NSLayoutConstraint.Create(_leftColumnTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    scrollView, NSLayoutAttribute.CenterX, 1, 0),

                NSLayoutConstraint.Create(_rightColumnTitle, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_rightColumnTitle, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    scrollView, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(_rightColumnTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Right, 1, ConstantTable.a(185)),

                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    _rightColumnTitle, NSLayoutAttribute.Bottom, 1, (nfloat)ConstantTable.c(82)),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Left, 1, (nfloat)ConstantTable.c(82)),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Right, 1, (nfloat)ConstantTable.c(83)),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    bottomView, NSLayoutAttribute.Top, 1, (nfloat)ConstantTable.c(85)),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Width, NSLayoutRelation.Equal,
                    1, ConstantTable.a(186)),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
                    1, (nfloat)(Math.Min(4, _viewModel.MismatchItemList.Count) * ConstantTable.a(9))),

                NSLayoutConstraint.Create(bottomView, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(bottomView, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    scrollView, NSLayoutAttribute.Bottom, 1, (nfloat)ConstantTable.c(83)),
                NSLayoutConstraint.Create(bottomView, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(bottomView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        /// <summary>
        /// Sends checkbox clicks to the view model and connects the buttons to Run and Cancel. It
        /// also attaches a localization key to each piece of text, and every returned subscription
        /// is kept until Dispose.
        /// </summary>
        private void BindControls()
        {
            // Shows ShowOnlyForBncProbes as the checkbox state and calls
            // OnOnlyShowForBncProbesToggled when the user toggles it.
            ControlFactory.BindCheckButton(
                _viewModel,
                _onlyShowDialogForBNCProbesCheckbox,
                () => _viewModel.ShowOnlyForBncProbes,
                OnOnlyShowForBncProbesToggled,
                _disposables);

            // The OK button runs the Run command and is labelled with the force-button text below.
            _disposables.Add(CommandBindingExtensions.BindCommand(_okButton, _viewModel.Run));
            
            _disposables.Add(CommandBindingExtensions.BindCommand(_cancelButton, _viewModel.Cancel));

            // The window title is localized through a property selector, so the binding sets Title
            // rather than a control's text.
            _disposables.Add(
                this.Localize(() => Title, "LoadAndSave.ProbeMismatchTitleText"));

            _disposables.Add(
                _okButton.Localize("LoadAndSave.ForceButtonText"));

            _disposables.Add(
                _cancelButton.Localize("CommonTerms.Cancel"));

            _disposables.Add(_onlyShowDialogForBNCProbesCheckbox
                .Localize("Probes.ShowMismatchDialogOnlyForBncProbes"));

            _disposables.Add(
                _leftColumnTitle.Localize("LoadAndSave.ProbeMismatchExpectedColumnTitleText"));

            _disposables.Add(
                _rightColumnTitle.Localize("LoadAndSave.ProbeMismatchFoundColumnTitleText"));
        }

        /// <summary>
        /// Writes the checkbox state back to the flag. Only the On state gives true, and Off or
        /// Mixed give false.
        /// </summary>
        private void OnOnlyShowForBncProbesToggled()
        {
            _viewModel.ShowOnlyForBncProbes = _onlyShowDialogForBNCProbesCheckbox.State == NSCellStateValue.On;
        }

        /// <summary>
        /// The managed disposables are released only on an explicit dispose. On the finalizer path
        /// only the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds or removes handlers on the native WillClose event of the base window.
        /// </summary>
        private void AddWillCloseHandler(EventHandler action)
        {
            base.WillClose += action;
        }
        
        private void RemoveWillCloseHandler(EventHandler action)
        {
            base.WillClose -= action;
        }

        /// <summary>
        /// Keeps a repeated close signal from running Cancel a second time.
        /// </summary>
        private bool _closing = false;
        
        /// <summary>
        /// The first call sets _closing and runs Cancel. Every later call returns at once, so
        /// Cancel runs at most once for each window instance.
        /// </summary>
        private void ClosingHandler(EventPattern<object> ep)
        {
            if(!_closing) _closing = true;
            else return;
            
            // Runs Cancel with a null parameter.
            _viewModel.Cancel.Execute(null);
        }
    }
}
