using System;
using Velbebex.Common.Types.Messaging;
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

        /// <summary>
        /// A confirmation takes its id, text, whether it is asked and the answer callback: a
        /// question not asked is answered yes. Any other message shows its text, the first
        /// parameter, with OK.
        /// </summary>
        public void ShowMessage(MessageType messageType, object[] parameters)
        {
            if (messageType == MessageType.Confirm)
            {
                var answer = parameters[3] as Action<bool>;
                if (!(bool)parameters[2])
                {
                    answer?.Invoke(true);
                    return;
                }
                ShowConfirmation(parameters[0] as string, parameters[1] as string, DoNotDisplayAgainOption.Disabled,
                    () => answer?.Invoke(true), () => answer?.Invoke(false));
                return;
            }
            VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(new MessageViewModel(messageType, parameters[0] as string));
        }
    }
}
