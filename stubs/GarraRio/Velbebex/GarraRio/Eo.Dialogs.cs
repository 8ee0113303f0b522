// Stand-in for the engine's file saver reached as Bootstrap.b().bt.jp.eo. The file is the stand-in engine's own,
// plain text, read back by es (see Eo.cs): the header line, "Timebase" and the time per division in force, then
// for each waveform "Waveform" with its number, timestamp and time per division, followed by a line
// "Channel" with the channel's index and its samples in volts for each channel captured.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Capture;

namespace Velbebex.GarraRio
{
    public partial class Eo
    {
        private const string Header = "GarraRio stand-in waveforms";

        /// <summary>
        /// Writes the waveforms and the timebase's time per division to the path; false when the
        /// path cannot be written.
        /// </summary>
        public bool Save(string path, double timePerDivision, IEnumerable<StandInBuffer> waveforms)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            var lines = new List<string> { Header, "Timebase " + Text(timePerDivision) };
            foreach (var waveform in waveforms)
            {
                lines.Add(string.Join(" ", "Waveform", waveform.Number.ToString(CultureInfo.InvariantCulture),
                    waveform.Timestamp.ToString("o", CultureInfo.InvariantCulture), Text(waveform.TimePerDivision)));
                lines.AddRange(waveform.Waveforms.OrderBy(w => w.Key).Select(w =>
                    string.Join(" ", new[] { "Channel", w.Key.ToString(CultureInfo.InvariantCulture) }.Concat(w.Value.Select(Text)))));
            }
            try
            {
                File.WriteAllLines(path, lines);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static string Text(double value) => value.ToString("R", CultureInfo.InvariantCulture);
    }
}
