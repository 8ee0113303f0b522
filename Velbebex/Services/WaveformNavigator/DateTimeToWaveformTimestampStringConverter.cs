using System;
using System.Globalization;

namespace Velbebex.Services.WaveformNavigator
{
    /// <summary>
    /// The time a waveform was captured, as its thumbnail shows it.
    /// </summary>
    public static class DateTimeToWaveformTimestampStringConverter
    {
        /// <summary>
        /// Hours, minutes, seconds and milliseconds in the current culture's time separators.
        /// </summary>
        public static string ConvertToShortFormat(DateTime timestamp)
        {
            return timestamp.ToString("HH:mm:ss.fff", CultureInfo.CurrentCulture);
        }
    }
}
