using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// A yes/no question. Yes runs the given action; each answer finishes the question and is
    /// kept as the result (Cancel for No and for a dismissal). With DisplayAgain the user may ask
    /// not to be asked again (DisplayAgainAnswer).
    /// </summary>
    public class ConfirmationViewModel : MessageViewModelBase
    {
        private bool displayAgainAnswer;

        public ConfirmationViewModel(string dialogHeader, string message, Action yes, bool displayAgain = false)
        {
            DialogHeader = dialogHeader;
            Message = message;
            DisplayAgain = displayAgain;
            Yes = new ActionCommand(() => Answer(Result.OK, yes));
            No = new ActionCommand(() => Answer(Result.Cancel, null));
            Cancel = new ActionCommand(() => Answer(Result.Cancel, null));
        }

        public string DialogHeader { get; }

        public string Message { get; }

        public bool DisplayAgain { get; }

        public bool DisplayAgainAnswer
        {
            get => displayAgainAnswer;
            set => SetProperty(ref displayAgainAnswer, value);
        }

        public Result? Answered { get; private set; }

        public ICommand Yes { get; }

        public ICommand No { get; }

        public ICommand Cancel { get; }

        private void Answer(Result result, Action action)
        {
            if (HasFinished)
                return;
            Answered = result;
            action?.Invoke();
            Finish();
        }
    }
}
