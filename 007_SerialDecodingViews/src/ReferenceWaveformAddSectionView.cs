/*
 * Lays out an "Add" heading above a grid of add buttons, each backed by an item in the view
 * model's AddButtons collection. The grid aims for four columns of 41 by 21 cells. The constructor
 * configures both controls, constrains them, localizes the heading and then calls Invalidate on
 * the view model. Both controls and the localization binding are held in one composite that
 * Dispose releases.
 */
using System.Linq.Expressions;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ReferenceWaveforms;
using System.Reactive.Disposables;
using Velbebex.MVVM.Interfaces;

namespace SerialDecodingViews
{
    public class ReferenceWaveformAddSectionView : NSView
    {
        private readonly ReferenceWaveformAddSectionViewModel _viewModel;
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");
        private DataTableView<AddButtonViewModelBase> _addButtons;
        private ThemedTextField2 _add;
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");

        public ReferenceWaveformAddSectionView(ReferenceWaveformAddSectionViewModel viewModel)
        {
            _viewModel = viewModel;
            ConfigureView();
            CreateConstraints();
            CreateBindings();
            _viewModel.Invalidate();
        }

        private void ConfigureView()
        {
            // Turning this off lets the view take its size only from the constraints in
            // CreateConstraints, not from its autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            // "Add" is only the starting text; CreateBindings attaches localization under the key
            // "ReferenceWaveforms.Add".
            _add = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                StringValue = "Add",
                DrawsBackground = false,
            };

            // The table does not read AddButtons directly. It receives a collection synchronized
            // to the view model's main scheduler, so changes reach it through that scheduler.
            _addButtons = new DataTableView<AddButtonViewModelBase>(_viewModel.AddButtons.CreateSynchronizedCollection(_viewModel.Synchronizer.MainScheduler, ""), null, false)
            {
                ColumnWidth = 41,
                RowHeight = 21,
                TranslatesAutoresizingMaskIntoConstraints = false,
                TargetColumnCount = 4,
                IntercellSpacing = new CoreGraphics.CGSize(17, 7),
            };
        }

        private void CreateConstraints()
        {
            AddSubview(this._add);
            AddSubview(_addButtons);

            _disposable.Add(_add);
            _disposable.Add(_addButtons);

            // The heading's top, left and right edges match this view. The grid starts 5 points
            // below the heading and runs to this view's bottom. Its left edge sits 2 points
            // outside this view's left edge while its right edge matches. With the grid fixed at
            // 132 wide, this view is 130 wide, since 132 = width + 2. The heading is therefore
            // also 130 wide.
            AddConstraints(
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._add,
                    NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._add,
                    NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._add,
                    NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_addButtons, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._add,
                    NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_addButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Left, 1, -2),
                NSLayoutConstraint.Create(_addButtons, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_addButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, 
                    NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_addButtons, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null,
                    NSLayoutAttribute.NoAttribute, 1, 132)
            );
        }

        private void CreateBindings()
        {
            // The returned disposable goes into the composite, so the localization ends when the
            // view is disposed.
            _disposable.Add(((NSTextField)_add).Localize("ReferenceWaveforms.Add"));
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This disposes the heading, the grid and the localization binding in one step.
                _disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
