/*
 * Turns a trigger type string into localisation title and image ids through TriggerLocalisations.
 */
using Velbebex.Helpers.Triggers;

namespace SerialDecodingViews
{
    public static class TriggerLocalisationHelper
    {
		public static string TriggerTitleFromArgs(object[] rawValues)
		{
            // The first element is taken as the type. A non-string element becomes null through
            // as, and an empty array throws IndexOutOfRangeException.
            return TriggerTitle(rawValues[0] as string);
		}

        public static string TriggerTitle(string type)
        {
            return TriggerLocalisations.TriggerTypeToTitleIdConverter(type);
        }

        public static string TriggerImageId(string type)
        {
            return TriggerLocalisations.TriggerTypeToImageIdConverter(type);
        }
    }
}
