/*
 * Shows a localised caption above a two-button Off/On toggle that hides or shows every graph ruler
 * through the supplied view model. InitialiseUi builds and lays out the caption and the BoundView.
 * CreateBindings then localises the caption and ties each button to a command and a state
 * expression. Invalidate runs only after the bindings exist. The caption subscription, toggle and
 * both buttons are all held in one CompositeDisposable that is released on Dispose(true).
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Rulers;

namespace SerialDecodingViews
{
    public class RulersHideShowAllView : NSView
    {
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        private readonly RulersHideShowAllViewModel _viewModel;
        private ThemedTextField2 _caption;
        private BoundView<RulersHideShowAllViewModel> _toggle;

        /// <summary>
        /// InitialiseUi must come before CreateBindings, because the bindings use _caption and
        /// _toggle.
        /// </summary>
        public RulersHideShowAllView (RulersHideShowAllViewModel viewModel)
        {
            _viewModel = viewModel;
            InitialiseUi ();
            CreateBindings ();
            ((ViewModelBase)_viewModel).Invalidate ();
        }

        /// <summary>
        /// Places the toggle 5 points below the caption, with both inset by
        /// SpacingMetrics.CaptionWidth. The toggle's bottom is pinned to this view, so the view's
        /// height comes from its content.
        /// </summary>
        private void CreateConstraints ()
        {
            AddConstraints (new[] {
                NSLayoutConstraint.Create (_caption, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create (_caption, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create (_caption, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create (_toggle, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _caption, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create (_toggle, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create (_toggle, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create (_toggle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0)
            });
        }

        private void InitialiseUi ()
        {
            _caption = ControlFactory.MakeLabel (_disposable, this, false);

            // The toggle receives the view model, so the state expressions passed to Bind are
            // evaluated against it.
            _toggle = new BoundView<RulersHideShowAllViewModel> (_viewModel, BindingMode.Default, 2);
            AddSubview (_toggle);

            CreateConstraints ();

            _disposable.Add (_toggle);
        }

        private void CreateBindings ()
        {
            // Keeps the localisation subscription so it ends when this view is disposed.
            _disposable.Add(_caption.Localize("Rulers.ShowGraphRulers"));

            // The Off button invokes HideAll and reflects RulersAllHidden; the On button below
            // invokes ShowAll and reflects RulersAnyVisible.
            var offButton = _toggle.Bind (_viewModel.HideAll,
                vm => vm.RulersAllHidden,
                "CommonTerms.Off",
                null, null, null,
                true, true, false,
                -1, -1
            );

            offButton.TextAlignment = NSTextAlignment.Center;
            // Buttons returned by Bind are disposed together with this view.
            _disposable.Add(offButton);

            var onButton = _toggle.Bind (_viewModel.ShowAll,
                vm => vm.RulersAnyVisible,
                "CommonTerms.On",
                null, null, null,
                true, false, true,
                -1, -1
            );

            onButton.TextAlignment = NSTextAlignment.Center;
            _disposable.Add(onButton);
        }

        /// <summary>
        /// Bindings and subviews are released only on an explicit Dispose, before the base class
        /// tears down the native view.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing)
                _disposable.Dispose ();

            base.Dispose (disposing);
        }
    }
}
