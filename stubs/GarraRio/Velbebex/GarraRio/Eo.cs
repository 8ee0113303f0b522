// Stand-in for the engine's file loader reached as Bootstrap.b().bt.jp.eo; member names are the engine's own,
// but for Capture. It reads the stand-in engine's own plain file, which Save writes (see Eo.Dialogs.cs), back
// into the capture's buffers and its timebase.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Capture;
using Velbebex.GarraRio.Reactive.SaveLoad;

namespace Velbebex.GarraRio
{
    public partial class Eo
    {
        /// <summary>
        /// The settings of the last file loaded, held as given.
        /// </summary>
        public LoadFileSettings Loaded { get; private set; }

        /// <summary>
        /// The capture whose buffers a file loaded goes into; the main window hands it on.
        /// </summary>
        public StandInCapture Capture { get; set; }

        /// <summary>
        /// Loads the file the settings name: its waveforms take the place of the capture's
        /// buffers and its timebase is set. A missing file, or one that Save did not write, is
        /// not loaded and gives <see cref="GarraRioFileType.Unknown"/>.
        /// </summary>
        public bool es(LoadFileSettings settings, out GarraRioFileType fileType)
        {
            fileType = GarraRioFileType.Unknown;
            if (settings == null || string.IsNullOrEmpty(settings.Path) || !File.Exists(settings.Path))
                return false;
            var waveforms = new List<StandInBuffer>();
            int timebaseIndex;
            try
            {
                var lines = File.ReadAllLines(settings.Path).Select(l => l.Split(' ')).ToArray();
                if (lines.Length < 2 || string.Join(" ", lines[0]) != Header || lines[1][0] != "Timebase")
                    return false;
                timebaseIndex = Capture.Timebase.TimesPerDivision.ToList().IndexOf(Number(lines[1][1]));
                Dictionary<int, double[]> channels = null;
                foreach (var line in lines.Skip(2))
                {
                    if (line[0] == "Waveform")
                        waveforms.Add(new StandInBuffer(int.Parse(line[1], CultureInfo.InvariantCulture),
                            DateTime.Parse(line[2], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind), Number(line[3]), channels = new Dictionary<int, double[]>()));
                    else if (line[0] == "Channel" && channels != null)
                        channels[int.Parse(line[1], CultureInfo.InvariantCulture)] = line.Skip(2).Select(Number).ToArray();
                    else
                        return false;
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
            {
                return false;
            }
            if (timebaseIndex < 0)
                return false;
            Capture.Load(waveforms);
            Capture.Timebase.TimePerDivisionIndex = timebaseIndex;
            Loaded = settings;
            fileType = GarraRioFileType.Data;
            return true;
        }

        private static double Number(string text) => double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
