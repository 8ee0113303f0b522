// Stand-in for the engine's file saver reached as Bootstrap.b().bt.jp.eo. The file is the stand-in engine's own,
// plain text, read back by es (see Eo.cs): the header line, "Timebase" and the time per division in force, then
// for each waveform "Waveform" with its number, timestamp and time per division, followed by a line
// "Channel" with the channel's index and its samples in volts for each channel captured.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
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
            try
            {
                File.WriteAllLines(path, Lines(timePerDivision, waveforms));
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

        /// <summary>
        /// The bytes that Save writes for the waveforms and the time per division: its lines in
        /// UTF-8, each ended by the new line WriteAllLines puts.
        /// </summary>
        public long Size(double timePerDivision, IEnumerable<StandInBuffer> waveforms)
        {
            return Lines(timePerDivision, waveforms).Sum(l => (long)Encoding.UTF8.GetByteCount(l + Environment.NewLine));
        }

        private static List<string> Lines(double timePerDivision, IEnumerable<StandInBuffer> waveforms)
        {
            var lines = new List<string> { Header, "Timebase " + Text(timePerDivision) };
            foreach (var waveform in waveforms)
            {
                lines.Add(string.Join(" ", "Waveform", waveform.Number.ToString(CultureInfo.InvariantCulture),
                    waveform.Timestamp.ToString("o", CultureInfo.InvariantCulture), Text(waveform.TimePerDivision)));
                lines.AddRange(waveform.Waveforms.OrderBy(w => w.Key).Select(w =>
                    string.Join(" ", new[] { "Channel", w.Key.ToString(CultureInfo.InvariantCulture) }.Concat(w.Value.Select(Text)))));
            }
            return lines;
        }

        private static string Text(double value) => value.ToString("R", CultureInfo.InvariantCulture);
    }
}
