using VelbebexTechMacDriver;

namespace SerialDecodingViews
{
    public partial class DeviceItemView
    {
        /// <summary>
        /// The key of the status image of the device state, named after it.
        /// </summary>
        static string GetStatusImageKey(object[] values)
        {
            return values.Length == 1 && values[0] is DeviceState state ? "IconsImages.DeviceState_" + state : "CommonTerms.Empty";
        }

        /// <summary>
        /// The key of the status text of the device state, named after it.
        /// </summary>
        static string GetStatusText(object[] values)
        {
            return values.Length == 1 && values[0] is DeviceState state ? "DeviceOpening.DeviceState_" + state : "CommonTerms.Empty";
        }
    }
}
