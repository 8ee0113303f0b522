using Velbebex.Interfaces.Triggers;

namespace Velbebex.Helpers.Triggers
{
    /// <summary>
    /// The resource keys of the trigger settings' names, captions and icons.
    /// </summary>
    public static class TriggerLocalisations
    {
        public static string ToResourceString(TriggerMode mode)
        {
            return $"Toolbars.TriggerMode.{mode}";
        }

        public static string ToResourceString(TriggerType type)
        {
            return TriggerTypeToTitleIdConverter(type.ToString());
        }

        public static string TriggerTypeToTitleIdConverter(string type)
        {
            return $"Triggers.Types.{type}";
        }

        public static string TriggerTypeToImageIdConverter(string type)
        {
            return $"IconsImages.TriggerTypes_{type}";
        }

        public static string ToTriggerToolbarDirectionImage(ReactiveTriggerThresholdDirection direction)
        {
            return $"IconsImages.TriggerToolbar_{direction}";
        }

        /// <summary>
        /// A window trigger's direction is entering or leaving the window, not an edge.
        /// </summary>
        public static string DirectionLabelConverter(TriggerType type)
        {
            return HasTwoThresholds(type) ? "Triggers.WindowDirection" : "Triggers.Direction";
        }

        /// <summary>
        /// With a second threshold shown, the first is captioned as the first of two.
        /// </summary>
        public static string ThresholdLabelConverter(object isTwoAvailable)
        {
            return isTwoAvailable is true ? "Triggers.Threshold1" : "Triggers.Threshold";
        }

        public static string PulseTimeLabelConverter(object isTwoAvailable)
        {
            return isTwoAvailable is true ? "Triggers.Time1" : "Triggers.Time";
        }

        /// <summary>
        /// The types that compare the signal with a window of two thresholds.
        /// </summary>
        public static bool HasTwoThresholds(TriggerType type)
        {
            return type == TriggerType.Window || type == TriggerType.WindowPulseWidth;
        }
    }
}
