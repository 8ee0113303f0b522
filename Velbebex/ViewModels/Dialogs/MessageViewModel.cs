using Velbebex.Common.Types.Messaging;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// A message with an OK button: its text (a resource key, formatted with Arg1 when that is
    /// given), its kind, and whether the user has dismissed it.
    /// </summary>
    public class MessageViewModel : MessageViewModelBase
    {
        private bool messageDismissed;

        public MessageViewModel(MessageType messageType, string messageText, string arg1 = null)
        {
            MessageType = messageType;
            MessageText = messageText;
            Arg1 = arg1;
        }

        public MessageType MessageType { get; }

        public string MessageText { get; }

        public string Arg1 { get; }

        public bool MessageDismissed
        {
            get => messageDismissed;
            set => SetProperty(ref messageDismissed, value);
        }
    }
}
