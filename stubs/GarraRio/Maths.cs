// Stand-in for the device's signal generator, digital ports and stored waveforms: no hardware is
// present, so each part holds the settings it is given and reports them back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// The device's signal generator: the stand-in device has one, off until switched on.
    /// </summary>
    public class SignalGenerator
    {
        public bool IsPresent => true;

        public bool Enabled { get; set; }
    }

    /// <summary>
    /// One digital input of a port.
    /// </summary>
    public class DigitalPin
    {
        public DigitalPin(int number)
        {
            Number = number;
        }

        public int Number { get; }

        public string Name => "D" + Number;

        public bool Enabled { get; set; }
    }

    /// <summary>
    /// A digital port of eight pins and the logic threshold, in volts, they share.
    /// </summary>
    public class DigitalPort
    {
        public const double MinimumThreshold = -5;
        public const double MaximumThreshold = 5;
        public const double ThresholdStep = 0.1;

        private double threshold = 1.5;

        public DigitalPort(int index)
        {
            Index = index;
            Pins = Enumerable.Range(index * 8, 8).Select(n => new DigitalPin(n)).ToArray();
        }

        public int Index { get; }

        public string Name => "Port " + Index;

        public IReadOnlyList<DigitalPin> Pins { get; }

        /// <summary>
        /// The threshold, kept within the port's limits.
        /// </summary>
        public double Threshold
        {
            get => threshold;
            set => threshold = Math.Max(MinimumThreshold, Math.Min(MaximumThreshold, value));
        }

        /// <summary>
        /// The stand-in device's two ports, D0 to D15.
        /// </summary>
        public static IReadOnlyList<DigitalPort> CreateDevicePorts()
        {
            return new[] { new DigitalPort(0), new DigitalPort(1) };
        }
    }

    /// <summary>
    /// A waveform kept as a reference: where it came from and the samples it holds.
    /// </summary>
    public class StoredWaveform
    {
        public StoredWaveform(string source, double[] samples)
        {
            Source = source;
            Samples = samples;
        }

        public string Source { get; }

        public double[] Samples { get; }

        /// <summary>
        /// The last capture of an input channel. The stand-in device captures nothing, so the
        /// waveform holds no samples.
        /// </summary>
        public static StoredWaveform FromChannel(string channel)
        {
            return new StoredWaveform(channel, new double[0]);
        }

        /// <summary>
        /// A waveform loaded from a file the stand-in engine saved, named after the file; null
        /// when there is no such file.
        /// </summary>
        public static StoredWaveform FromFile(string path)
        {
            if (!System.IO.File.Exists(path))
                return null;
            var samples = System.IO.File.ReadLines(path)
                .Select(line => double.TryParse(line, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var sample) ? sample : double.NaN)
                .ToArray();
            return new StoredWaveform(System.IO.Path.GetFileNameWithoutExtension(path), samples);
        }

        /// <summary>
        /// Saves the samples to the file, one a line, as the stand-in engine keeps waveforms.
        /// </summary>
        public void Save(string path)
        {
            System.IO.File.WriteAllLines(path, Samples.Select(sample => sample.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// The engine's maths channel formulas: the operators and functions a formula may use, and
    /// what the engine makes of a formula.
    /// </summary>
    public static class MathsFormula
    {
        public static readonly string[] Operators = { "+", "-", "*", "/", "^", "(", ")" };

        public static readonly string[] Functions = { "sqrt", "abs", "log", "exp", "sin", "cos" };

        /// <summary>
        /// A formula is taken when it is not blank and its brackets pair up.
        /// </summary>
        public static bool IsValid(string formula)
        {
            if (string.IsNullOrWhiteSpace(formula))
                return false;
            var depth = 0;
            foreach (var c in formula)
            {
                if (c == '(')
                    depth++;
                else if (c == ')' && --depth < 0)
                    return false;
            }
            return depth == 0;
        }

        /// <summary>
        /// The unit the engine guesses for a formula's result: the stand-in's inputs are all in
        /// volts.
        /// </summary>
        public static string BestGuessUnit(string formula) => "V";

        /// <summary>
        /// The range the engine guesses for a formula's result: the stand-in guesses the widest
        /// input range either way.
        /// </summary>
        public static double BestGuessRangeMax(string formula) => 20;
    }
}
