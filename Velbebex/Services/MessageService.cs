using System;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.Services
{
    /// <summary>
    /// Shows messages as dialogs through the dialog service.
    /// </summary>
    public class MessageService : IMessageService
    {
        /// <summary>
        /// Asks the question under the id as its header and waits for the answer: yes runs
        /// confirmed, any other answer runs declined.
        /// </summary>
        public void ShowConfirmation(string id, string messageKey, DoNotDisplayAgainOption doNotDisplayAgain, Action confirmed, Action declined)
        {
            var question = new ConfirmationViewModel(id, messageKey, confirmed, doNotDisplayAgain == DoNotDisplayAgainOption.Enabled);
            VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(question);
            if (question.Answered != Result.OK)
                declined?.Invoke();
        }
    }
}
