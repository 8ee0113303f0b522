using Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.Services.Converters
{
    /// <summary>
    /// The resource keys of the message and icon that tell why a channel cannot be used.
    /// </summary>
    public static class ChannelUnavailableStatusConverter
    {
        public static string GetMessageResourceId(ChannelUnavailableStatus status) => "Probes.ChannelUnavailable";

        public static string GetIconResourceId(ChannelUnavailableStatus status) => "IconsImages.General_InfoButton_alpha_40x40";
    }
}
