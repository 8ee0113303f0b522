/*
 * Shows a boolean advanced option as two centered buttons in one BoundView, each wired to a view
 * model command and selection property. The BoundView is owned by the composite disposable, which
 * releases it when the view is disposed.
 */
using AppKit;
using Foundation;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using System.Reactive.Disposables;
using Velbebex.MVVM.Cocoa;
using System.Linq.Expressions;

namespace SerialDecodingViews
{
    public class BoolAdvancedOptionView : AdvancedOptionViewBase
    {
        readonly BoolAdvancedOptionViewModel _vm;
        readonly CompositeDisposable _disposable = new CompositeDisposable();

        public BoolAdvancedOptionView(BoolAdvancedOptionViewModel vm)
            : base(vm)
        {
            _vm = vm;
            Init();
        }

        void Init()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            var OptionButtons = new BoundView<BoolAdvancedOptionViewModel>(_vm, default(BindingMode), 3);
            _disposable.Add(OptionButtons);

            // The True button runs SetTrue and reflects IsTrue, and the False button mirrors it
            // with SetFalse and IsFalse; the two calls differ only in their final boolean flags.
            OptionButtons.Bind(_vm.SetTrue, vm => vm.IsTrue, "SerialDecoding.True", null, null, null, true, true, false, -1, -1).Alignment = NSTextAlignment.Center;
            OptionButtons.Bind(_vm.SetFalse, vm => vm.IsFalse, "SerialDecoding.False", null, null, null, true, false, true, -1, -1).Alignment = NSTextAlignment.Center;

            SetDisplayedView(OptionButtons);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
