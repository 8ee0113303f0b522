/*
 * Hosts the digital group display tab view model in an AppKit view laid out with Auto Layout.
 * Setup, then bindings, then invalidation run in the constructor, and disposing the view releases
 * every binding.
 */
namespace SerialDecodingViews
{
    using System.Reactive.Disposables;
    using Velbebex.ViewModels.DigitalChannels.Tabs;
    using AppKit;

    public class GroupDisplayTabView : NSView
    {
        private readonly DigitalGroupDisplayTabViewModel _vm;
        private readonly CompositeDisposable _bindings = new CompositeDisposable();

        public GroupDisplayTabView(DigitalGroupDisplayTabViewModel vm)
        {
            _vm = vm;

            Init();
            Binders();
            // Runs last, after Binders, so whatever it triggers reaches bindings that already
            // exist.
            _vm.Invalidate();
        }

        private void Init()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;
        }

        private void Binders()
        {
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _bindings.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
