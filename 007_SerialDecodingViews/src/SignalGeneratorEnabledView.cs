/*
 * Builds a small panel with a localized text label on top and, 5 points below it, a 22-point-high
 * bound row with centered Off and On entries tied to the view model's IsOff and IsOn. The
 * constructor runs in a fixed order: it creates the subviews and layout, then adds the bindings,
 * then calls Invalidate on the view model. The label's localization subscription and the bound row
 * are both collected in one CompositeDisposable. That collection is released only on an explicit
 * Dispose.
 */
using System.Reactive.Disposables;

using AppKit;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel;

namespace SerialDecodingViews
{
    public class SignalGeneratorEnabledView : NSView
    {
        private const string EnabledLabelKey = "Toolbars.SignalGenerator.Enabled.Label";
        private const string OffKey = "CommonTerms.Off";
        private const string OnKey = "CommonTerms.On";

        private readonly SignalGeneratorEnabledViewModel _viewModel;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private ThemedTextField2 _message;
        private BoundView<SignalGeneratorEnabledViewModel> _button;

        public SignalGeneratorEnabledView(SignalGeneratorEnabledViewModel viewModel)
        {
            _viewModel = viewModel;
            // Layout must come first because SetUpBindings dereferences _message and _button,
            // which are null until SetInitialState assigns them.
            SetInitialState();
            SetUpBindings();
            // Invalidate is called last so that anything it raises reaches bindings that already
            // exist.
            _viewModel.Invalidate();
        }

        private void SetInitialState()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;
            _message = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFont
            };

            AddSubview(_message);

            _button = new BoundView<SignalGeneratorEnabledViewModel>(_viewModel, default(BindingMode), 3);

            // The bound row is owned by this view, so it is disposed together with it.
            _disposables.Add(_button);
            AddSubview(_button);

            // The vertical chain fixes the total height at the label's height + 5 + 22, and both
            // children span the full width.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_message, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_message, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_message, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _message, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22)
            });
        }

        private void SetUpBindings()
        {
            // The returned subscription is kept so that disposing this view stops updating the
            // label text.
            _disposables.Add(_message.Localize(EnabledLabelKey));

            // Both entries are bound on the same row, with the Off command and IsOff, then the On
            // command and IsOn; each returned element gets centered text.
            _button.Bind(_viewModel.Off, vm => vm.IsOff, OffKey, null, null, null, true, true, false, -1, -1).TextAlignment = NSTextAlignment.Center;
            _button.Bind(_viewModel.On, vm => vm.IsOn, OnKey, null, null, null, true, false, true, -1, -1).TextAlignment = NSTextAlignment.Center;
        }

        protected override void Dispose(bool disposing)
        {
            // Managed children are released only on the explicit-dispose path and not when called
            // from a finalizer.
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
