using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Progress of a piece of work: its title and message keys and how far it has got. Cancel
    /// runs the given action and finishes the dialog.
    /// </summary>
    public class ProgressViewModel : MessageViewModelBase
    {
        private double current;

        public ProgressViewModel(string title, string message, Action cancel)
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

        public double Current
        {
            get => current;
            set => SetProperty(ref current, value);
        }

        public ICommand CancelCommand { get; }
    }
}
