/*
 * Shows a localized caption over a two-button Off/On switch for the phase rulers. The constructor
 * creates the label and a BoundView and pins them with constraints. It then binds each button to a
 * command and a state property of the view model and calls Invalidate. The label, the BoundView
 * and both buttons go into one CompositeDisposable that Dispose releases.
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
    public class PhaseRulersEnabledOptionView : NSView
    {
        readonly PhaseRulersEnabledOptionViewModel ViewModel;

        ThemedTextField2 myTextView;
        BoundView<PhaseRulersEnabledOptionViewModel> dropDown;

        readonly CompositeDisposable disposables = new CompositeDisposable();

        public PhaseRulersEnabledOptionView(PhaseRulersEnabledOptionViewModel viewModel) : base()
        {
            ViewModel = viewModel;
            CreateSubViews();
            BindSubViews();
            ViewModel.Invalidate();
        }

        void CreateSubViews()
        {
            myTextView = ControlFactory.MakeLabel(disposables, this, false);
            // Created with the count 2; BindSubViews then adds exactly two buttons to it.
            dropDown = new BoundView<PhaseRulersEnabledOptionViewModel>(ViewModel, BindingMode.Default, 2);

            disposables.Add(dropDown);
            AddSubview(dropDown);

            // Uses the same stacking as the boundary mode option: caption on top, switch 5 points
            // below, stretched to the bottom and to both sides.
            AddConstraints(new[]
            {
                myTextView.TopAnchor.ConstraintEqualTo(TopAnchor),
                myTextView.LeftAnchor.ConstraintEqualTo(LeftAnchor),
                myTextView.RightAnchor.ConstraintEqualTo(RightAnchor),

                dropDown.TopAnchor.ConstraintEqualTo(myTextView.BottomAnchor, 5f),
                dropDown.BottomAnchor.ConstraintEqualTo(BottomAnchor),
                dropDown.LeftAnchor.ConstraintEqualTo(LeftAnchor),
                dropDown.RightAnchor.ConstraintEqualTo(RightAnchor)
            });
        }

        void BindSubViews()
        {
            disposables.Add(myTextView.Localize("Rulers.PhaseRulersEnabled"));

            // Off runs ViewModel.Disable, is tied to Disabled and takes its caption from the
            // CommonTerms.Off key. On mirrors it with Enable, Enabled and the On key, and differs
            // only in the second and third boolean flags.
            var offButton = dropDown.Bind(ViewModel.Disable, vm => vm.Disabled, "CommonTerms.Off", null, null, null, true, true, false, -1, -1);
            disposables.Add(offButton);
            // Alignment is set on the button object that Bind returned, after binding.
            offButton.TextAlignment = NSTextAlignment.Center;

            var onButton = dropDown.Bind(ViewModel.Enable, vm => vm.Enabled, "CommonTerms.On", null, null, null, true, false, true, -1, -1);
            disposables.Add(onButton);
            onButton.TextAlignment = NSTextAlignment.Center;
        }

        #region IDisposable Support

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This also disposes both buttons, since each was added to the collection as it
                // was bound.
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
