using Velbebex.Interfaces.Probes;

namespace Velbebex.Helpers.Probes
{
    /// <summary>
    /// The resource keys of a hardware group's name and image, built from the group's name.
    /// </summary>
    public static class HardwareGroupLocalizations
    {
        public static string ToResourceString(HardwareGroup group) => "Probes.HardwareGroup" + group;

        public static string ToImageResourceString(HardwareGroup group) => "IconsImages.Probes_HardwareGroup" + group;
    }
}
