using System;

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
    }
}
