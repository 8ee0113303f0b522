using Velbebex.MVVM.Base;

namespace Velbebex.MVVM.DialogService
{
    /// <summary>
    /// Shows the view of a view model as a dialog.
    /// </summary>
    public interface IDialogService
    {
        void Show(ViewModelBase viewModel);

        Result ShowModal(ViewModelBase viewModel);
    }
}
