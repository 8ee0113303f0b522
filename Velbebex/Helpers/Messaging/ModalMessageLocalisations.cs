using Velbebex.Common.Types.Messaging;

namespace Velbebex.Helpers.Messaging
{
    /// <summary>
    /// The resource keys of a message kind's title and icon, named after the kind.
    /// </summary>
    public static class ModalMessageLocalisations
    {
        public static string ToResourceString(this MessageType messageType)
        {
            return "CommonTerms." + messageType;
        }

        public static string ToImageResourceString(this MessageType messageType)
        {
            return messageType == MessageType.Error ? "CommonTerms.RedErrorCircle" : "CommonTerms." + messageType + "Icon";
        }
    }
}
