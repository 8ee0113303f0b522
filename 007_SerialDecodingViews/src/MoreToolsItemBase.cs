/*
 * Base for a tools entry shown as an info button with a fixed badge image. The constructor binds
 * the inherited button to the view model's PressButton command, then calls Invalidate on the view
 * model. The binding is kept in a disposable collection until disposal.
 */
using System.Reactive.Disposables;
using Velbebex.ViewModels.MoreTools;

namespace SerialDecodingViews
{
    public abstract class MoreToolsItemBase : InfoButtonView
    {
        protected MoreToolsViewModelBase viewModel;

        private CompositeDisposable disposables;

        public MoreToolsItemBase(MoreToolsViewModelBase viewModel, string title, string subHeading) : base(subHeading, title, "IconsImages.BetaIcon_216x88", ConstantTable.a(57), ConstantTable.a(5))
        {
            this.viewModel = viewModel;
            disposables = new CompositeDisposable();
            BindPressCommand();
            viewModel.Invalidate();
        }

        private void BindPressCommand()
        {
            disposables.Add(CommandBindingExtensions.BindCommand<ThemedButton3>(button, viewModel.PressButton));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the collection releases the command binding, so the button stops
                // driving the view model.
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
