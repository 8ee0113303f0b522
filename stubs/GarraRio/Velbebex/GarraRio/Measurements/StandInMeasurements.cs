// Stand-in for the engine's measurements: it works out each measurement from one captured
// channel's samples, the time ones from the samples themselves and the spectrum ones from the
// samples' discrete Fourier transform, and keeps the statistics of the values measured since
// the last reset. A measurement the samples can't give (no edge, no peak, no second tone) has
// no value.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Measurements
{
    public static class StandInMeasurements
    {
        // A spectrum bin under this share of the largest bin's magnitude is rounding, not signal.
        private const double Floor = 1e-9;

        /// <summary>
        /// The measurement named, from samples taken sampleInterval seconds apart: in volts,
        /// seconds, hertz, percent (duty cycle and distortion), volts squared (total power) or
        /// decibels (signal to noise); null when the samples can't give it. Edges are found
        /// halfway between the minimum and the maximum, with a hysteresis that is a share of the
        /// peak to peak; rise and fall times run from lowLevel to 1 - lowLevel of the peak to
        /// peak; a spectrum peak takes in peakSpan bins either side. Given times (in seconds from
        /// the first sample), only the samples between them are measured; given frequencies, only
        /// the spectrum's bins between them; given two levels, edges are found at them in place of
        /// the automatic level: rising at the higher, falling at the lower.
        /// </summary>
        public static double? Measure(string name, IReadOnlyList<double> samples, double sampleInterval, double hysteresis, double lowLevel, int peakSpan,
            (double From, double To)? times = null, (double From, double To)? frequencies = null, (double First, double Second)? levels = null)
        {
            if (times != null)
                samples = samples.Where((s, i) => Within(i * sampleInterval, times.Value)).ToArray();
            if (samples.Count == 0)
                return null;
            var minimum = samples.Min();
            var maximum = samples.Max();
            var average = samples.Average();
            var span = maximum - minimum;
            var edges = levels == null ? Edges(samples, (minimum + maximum) / 2, hysteresis * span)
                : Edges(samples, Math.Min(levels.Value.First, levels.Value.Second), Math.Max(levels.Value.First, levels.Value.Second), true);
            // A period runs from each edge to the next edge the same way.
            var period = edges.Count < 3 ? (double?)null : Enumerable.Range(0, edges.Count - 2).Average(i => edges[i + 2].Time - edges[i].Time) * sampleInterval;
            var high = Widths(edges, true, sampleInterval);
            var low = Widths(edges, false, sampleInterval);
            var lowVolts = minimum + lowLevel * span;
            var highVolts = maximum - lowLevel * span;
            switch (name)
            {
                case "Frequency": return 1 / period;
                case "Period": return period;
                case "PeakToPeak": return span;
                case "DcAverage": return average;
                case "AcRms": return Math.Sqrt(samples.Average(s => (s - average) * (s - average)));
                case "Maximum": return maximum;
                case "Minimum": return minimum;
                case "TrueRms": return Math.Sqrt(samples.Average(s => s * s));
                case "RiseTime": return Transition(samples, lowVolts, highVolts, true, hysteresis * span, sampleInterval);
                case "FallTime": return Transition(samples, highVolts, lowVolts, false, hysteresis * span, sampleInterval);
                case "DutyCycle": return 100 * high / (high + low);
                case "HighPulseWidth": return high;
                case "LowPulseWidth": return low;
                default:
                    var duration = samples.Count * sampleInterval;
                    var power = Spectrum(samples).Select((p, k) => frequencies == null || Within(k / duration, frequencies.Value) ? p : 0).ToArray();
                    return MeasureSpectrum(name, power, duration, peakSpan);
            }
        }

        /// <summary>
        /// Whether the value lies between the two bounds, taken either way round.
        /// </summary>
        private static bool Within(double value, (double From, double To) bounds)
        {
            return value >= Math.Min(bounds.From, bounds.To) && value <= Math.Max(bounds.From, bounds.To);
        }

        /// <summary>
        /// The spectrum measurement named, from the power of each bin (bin k at k / duration
        /// hertz).
        /// </summary>
        private static double? MeasureSpectrum(string name, double[] power, double duration, int peakSpan)
        {
            var peak = Peak(power, 0, peakSpan);
            // Around each harmonic no more bins than keep the harmonics apart.
            var harmonicSpan = Math.Min(peakSpan, (peak - 1) / 2);
            switch (name)
            {
                case "TotalPower": return power.Sum();
                case "FrequencyAtPeak": return peak == 0 ? (double?)null : peak / duration;
                case "AmplitudeAtPeak": return peak == 0 ? (double?)null : Math.Sqrt(Around(power, peak, peakSpan));
                case "TotalHarmonicDistortion":
                    if (peak == 0)
                        return null;
                    var harmonics = Enumerable.Range(2, power.Length).Select(h => h * peak).TakeWhile(k => k < power.Length).Sum(k => Around(power, k, harmonicSpan));
                    return 100 * Math.Sqrt(harmonics / Around(power, peak, harmonicSpan));
                case "SignalToNoiseRatio":
                    var signal = Around(power, peak, peakSpan);
                    var noise = power.Skip(1).Sum() - signal;
                    return peak == 0 || noise <= 0 ? (double?)null : 10 * Math.Log10(signal / noise);
                case "IntermodulationDistortion":
                    var second = Peak(power, peak, peakSpan);
                    if (second == 0)
                        return null;
                    var products = new[] { 2 * peak - second, 2 * second - peak }.Where(k => k > 0 && k < power.Length).Sum(k => Around(power, k, harmonicSpan));
                    return 100 * Math.Sqrt(products / (Around(power, peak, peakSpan) + Around(power, second, peakSpan)));
                default: return null;
            }
        }

        /// <summary>
        /// The edges through the level, in order, at the time each crosses it in sample intervals
        /// (between the two samples either side); an edge counts once the samples have gone half
        /// the hysteresis past the level, from half the hysteresis the other side.
        /// </summary>
        private static List<(double Time, bool Rising)> Edges(IReadOnlyList<double> samples, double level, double hysteresis)
        {
            return Edges(samples, level - hysteresis / 2, level + hysteresis / 2, false);
        }

        /// <summary>
        /// The edges that go from under the lower level to over the upper one (rising) or back
        /// (falling), in order, at the time each crosses the level it reaches (atLevelReached) or
        /// the middle of the two.
        /// </summary>
        private static List<(double Time, bool Rising)> Edges(IReadOnlyList<double> samples, double lower, double upper, bool atLevelReached)
        {
            var edges = new List<(double, bool)>();
            var side = 0;
            for (var i = 0; i < samples.Count; i++)
            {
                var now = samples[i] > upper ? 1 : samples[i] < lower ? -1 : 0;
                if (now == 0)
                    continue;
                if (side == -now)
                {
                    var level = !atLevelReached ? (lower + upper) / 2 : now > 0 ? upper : lower;
                    var j = i;
                    while ((samples[j - 1] - level) * now > 0)
                        j--;
                    edges.Add((j - 1 + (level - samples[j - 1]) / (samples[j] - samples[j - 1]), now > 0));
                }
                side = now;
            }
            return edges;
        }

        /// <summary>
        /// The average time from a rising edge to the next falling one (high) or from a falling
        /// edge to the next rising one (low); null with no such pair.
        /// </summary>
        private static double? Widths(List<(double Time, bool Rising)> edges, bool high, double sampleInterval)
        {
            var widths = edges.Skip(1).Select((e, i) => (Width: e.Time - edges[i].Time, From: edges[i].Rising)).Where(w => w.From == high).ToArray();
            return widths.Length == 0 ? (double?)null : widths.Average(w => w.Width) * sampleInterval;
        }

        /// <summary>
        /// The average time the samples take from the one level to the other, rising or falling:
        /// from the last crossing of the first level before each crossing of the second, when that
        /// crossing is in the same direction.
        /// </summary>
        private static double? Transition(IReadOnlyList<double> samples, double from, double to, bool rising, double hysteresis, double sampleInterval)
        {
            var starts = Edges(samples, from, hysteresis);
            var times = new List<double>();
            foreach (var end in Edges(samples, to, hysteresis).Where(e => e.Rising == rising))
            {
                var start = starts.FindLastIndex(s => s.Time < end.Time);
                if (start >= 0 && starts[start].Rising == rising)
                    times.Add(end.Time - starts[start].Time);
            }
            return times.Count == 0 ? (double?)null : times.Average() * sampleInterval;
        }

        /// <summary>
        /// The power in each bin of the samples' discrete Fourier transform, from 0 to half the
        /// sample count, in volts squared: the bins add up to the mean square of the samples.
        /// Bins under the floor are taken as empty.
        /// </summary>
        private static double[] Spectrum(IReadOnlyList<double> samples)
        {
            var n = samples.Count;
            var power = new double[n / 2 + 1];
            for (var k = 0; k < power.Length; k++)
            {
                double re = 0, im = 0;
                for (var i = 0; i < n; i++)
                {
                    var angle = 2 * Math.PI * k * i / n;
                    re += samples[i] * Math.Cos(angle);
                    im -= samples[i] * Math.Sin(angle);
                }
                power[k] = (k == 0 || 2 * k == n ? 1 : 2) * (re * re + im * im) / ((double)n * n);
            }
            var largest = power.Max();
            return power.Select(p => p < Floor * Floor * largest ? 0 : p).ToArray();
        }

        /// <summary>
        /// The bin of the largest power past DC, away by more than span bins from the bin
        /// excluded (none with 0); 0 when there is none.
        /// </summary>
        private static int Peak(double[] power, int excluded, int span)
        {
            var peak = 0;
            for (var k = 1; k < power.Length; k++)
            {
                if ((excluded == 0 || Math.Abs(k - excluded) > span) && power[k] > (peak == 0 ? 0 : power[peak]))
                    peak = k;
            }
            return peak;
        }

        /// <summary>
        /// The power of the bins within span of the bin, DC left out.
        /// </summary>
        private static double Around(double[] power, int bin, int span)
        {
            return Enumerable.Range(bin - span, 2 * span + 1).Where(k => k > 0 && k < power.Length).Sum(k => power[k]);
        }
    }

    /// <summary>
    /// The statistics of a measurement's values since the last reset: the count, the minimum and
    /// maximum, the average and the standard deviation (of the values themselves, 0 for one).
    /// </summary>
    public class StandInMeasurementStatistics
    {
        private double squares;

        public int Count { get; private set; }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public double Average { get; private set; }

        public double StandardDeviation => Count == 0 ? 0 : Math.Sqrt(squares / Count);

        public void Add(double value)
        {
            Count++;
            Minimum = Count == 1 ? value : Math.Min(Minimum, value);
            Maximum = Count == 1 ? value : Math.Max(Maximum, value);
            // Welford's running sums, so equal values give a deviation of exactly 0.
            var delta = value - Average;
            Average += delta / Count;
            squares += delta * (value - Average);
        }

        public void Reset()
        {
            Count = 0;
            Minimum = Maximum = Average = squares = 0;
        }
    }
}
