using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Work of unknown length: its title and message keys. Cancel runs the given action and
    /// finishes the dialog.
    /// </summary>
    public class SpinnerViewModel : MessageViewModelBase
    {
        public SpinnerViewModel(string title, string message, Action cancel)
        {
            Title = title;
            Message = message;
            CancelCommand = new ActionCommand(() =>
            {
                if (HasFinished)
                    return;
                cancel?.Invoke();
                Finish();
            });
        }

        public string Title { get; }

        public string Message { get; }

        public ICommand CancelCommand { get; }
    }
}
