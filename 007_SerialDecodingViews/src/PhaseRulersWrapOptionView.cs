/*
 * Builds a view with a localized label stacked above a toggle holding Off and On buttons, all tied
 * to a phase rulers wrap view model. The constructor stores the view model, builds the layout,
 * binds the controls and then calls Invalidate, in that order. Every binding, the toggle and the
 * IsEnabled subscription go into one CompositeDisposable, which is released when the view is
 * disposed.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Rulers.Phase;

namespace SerialDecodingViews
{
    public class PhaseRulersWrapOptionView : NSView
    {
        /// <summary>
        /// Set once in the constructor; both CreateLayout and BindControls read it, so it must be
        /// assigned before either runs.
        /// </summary>
        PhaseRulersWrapOptionViewModel vm;
        /// <summary>
        /// Owns every subscription and child binding made here, so one Dispose call ends them all.
        /// </summary>
        readonly CompositeDisposable disposables = new CompositeDisposable();

        ThemedTextField2 label;
        BoundView<PhaseRulersWrapOptionViewModel> toggleButton;

        public PhaseRulersWrapOptionView(PhaseRulersWrapOptionViewModel vm)
        {
            this.vm = vm;

            // CreateLayout must come first because BindControls uses label and toggleButton, which
            // are null until it runs.
            CreateLayout();
            BindControls();
            // Called last, once every binding is attached.
            vm.Invalidate();
        }

        void CreateLayout()
        {
            // label
            label = ControlFactory.MakeLabel(disposables, this, false);

            // toggleExpandButton
            toggleButton = new BoundView<PhaseRulersWrapOptionViewModel>(
                    vm,
                    BindingMode.Default,
                    2
                );
            // The label is added as a subview by ControlFactory.MakeLabel, and the toggle here,
            // before the constraints that reference both.
            AddSubview(toggleButton);

            // constraints
            var constraints = new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0),
                NSLayoutConstraint.Create(toggleButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1.0f, 5),
                NSLayoutConstraint.Create(toggleButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0),
                NSLayoutConstraint.Create(toggleButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(toggleButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0),
            };
            // The label is pinned to the top, the toggle sits 5 points below it and reaches the
            // bottom, and both span the full width, so the view's height is label + 5 + toggle.
            this.AddConstraints(constraints);

            disposables.Add(toggleButton);
        }

        void BindControls()
        {
            disposables.Add(
                label.Localize("Rulers.Wrap")
            );

            // commands
            var offButton = toggleButton.Bind(vm.DisableWrap, it => it.IsWrapDisabled, "CommonTerms.Off", null, null, null, true, true, false, -1, -1);
            // Each Bind result is kept so the button's binding ends with the view.
            disposables.Add(offButton);
            // styling
            offButton.TextAlignment = NSTextAlignment.Center;

            // Mirrors the Off button, with EnableWrap and IsWrapEnabled, and swaps the two flags
            // before the -1 arguments.
            var onButton = toggleButton.Bind(vm.EnableWrap, it => it.IsWrapEnabled, "CommonTerms.On", null, null, null, true, false, true, -1, -1);
            disposables.Add(onButton);
            onButton.TextAlignment = NSTextAlignment.Center;

            // The returned disposable links vm.IsEnabled to SetHighlighted for the view's
            // lifetime.
            disposables.Add(
                vm.AttachMethodUp(
                    () => vm.IsEnabled,
                    SetHighlighted
                )
            );
        }

        void SetHighlighted(bool highlighted)
        {
            // Copies the view model's IsEnabled value onto the toggle's active state.
            toggleButton.IsActive = highlighted;
        }

        protected override void Dispose(bool disposing)
        {
            // Managed subscriptions are released only on an explicit dispose, not on the finalizer
            // path.
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
