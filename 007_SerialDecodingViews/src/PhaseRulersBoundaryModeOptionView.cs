/*
 * Shows a localized caption above a grid for choosing the phase rulers' boundary mode from the
 * view model's list. The constructor builds the subviews and constraints, then attaches bindings,
 * then calls Invalidate on the view model. Every control and binding it creates goes into one
 * CompositeDisposable, which Dispose releases.
 */
using System;
using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Rulers.Phase;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public class PhaseRulersBoundaryModeOptionView : NSView
    {
        readonly PhaseRulersBoundaryModeOptionViewModel ViewModel;

        ThemedTextField2 myTextView;
        CollectionGridView<PhaseRulersBoundaryModeOptionViewModel> dropDown;

        /// <summary>
        /// Holds the label, the grid and the bindings so that one Dispose call releases them
        /// together.
        /// </summary>
        readonly CompositeDisposable disposables = new CompositeDisposable();

        public PhaseRulersBoundaryModeOptionView(PhaseRulersBoundaryModeOptionViewModel viewModel) : base()
        {
            ViewModel = viewModel;
            CreateSubViews();
            BindSubViews();
            // Called last, once both subviews and their bindings exist.
            ViewModel.Invalidate();
        }

        void CreateSubViews()
        {
            // The label is not added with AddSubview here; it is passed to MakeLabel along with
            // this view.
            myTextView = ControlFactory.MakeLabel(disposables, this, false);
            // The grid is bound to CurrentBoundaryMode and lists the items of BoundaryModes, each
            // shown as its own string through the interpolation.
            dropDown = new CollectionGridView<PhaseRulersBoundaryModeOptionViewModel>(ViewModel, vm => vm.CurrentBoundaryMode, vm => vm.BoundaryModes, (string bm) => $"{bm}", null, BindingMode.Default, true, 3, null, -1, -1)
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            disposables.Add(dropDown);
            AddSubview(dropDown);

            // Stacks the label over the grid with a 5-point gap, both spanning the full width; the
            // grid's bottom meets this view's bottom, so the view's height follows its contents.
            AddConstraints(new[]
            {
                myTextView.TopAnchor.ConstraintEqualTo(TopAnchor),
                myTextView.LeftAnchor.ConstraintEqualTo(LeftAnchor),
                myTextView.RightAnchor.ConstraintEqualTo(RightAnchor),

                dropDown.TopAnchor.ConstraintEqualTo(myTextView.BottomAnchor, 5f),
                dropDown.LeftAnchor.ConstraintEqualTo(LeftAnchor),
                dropDown.RightAnchor.ConstraintEqualTo(RightAnchor),
                dropDown.BottomAnchor.ConstraintEqualTo(BottomAnchor)
            });
        }

        void BindSubViews()
        {
            // Ties the grid's IsActive to the view model's IsEnabled, boxed to object for the
            // binding call.
            disposables.Add(dropDown.AttachPropertyUp(() => dropDown.IsActive, ViewModel, () => (object)ViewModel.IsEnabled));

            disposables.Add(myTextView.Localize("Rulers.Boundaries"));
        }

        #region IDisposable Support

        protected override void Dispose(bool disposing)
        {
            // Managed disposables are released only on explicit disposal, not on a finalizer pass.
            if (disposing)
            {
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
