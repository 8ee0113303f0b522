using System;
using Velbebex.Common.Types.Messaging;

namespace Velbebex.Interfaces.UI.UIMessages
{
    /// <summary>
    /// Shows messages to the user and passes on the answer.
    /// </summary>
    public interface IMessageService
    {
        /// <summary>
        /// Asks the user to confirm; confirmed runs on yes and declined on no. Either may be null.
        /// </summary>
        void ShowConfirmation(string id, string messageKey, DoNotDisplayAgainOption doNotDisplayAgain, Action confirmed, Action declined);

        /// <summary>
        /// Shows a message of the type; the parameters are the message's own (for a confirmation:
        /// its id, text, whether it is asked, and the answer callback).
        /// </summary>
        void ShowMessage(MessageType messageType, object[] parameters);
    }
}
