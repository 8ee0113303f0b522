// Stand-in for the engine's timebase: it holds the collection time and sample count it is given
// and reports back the sample interval and rate the stand-in device would use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Timebase
{
    public class StandInTimebase
    {
        public const int Divisions = 10;

        private int timePerDivisionIndex;
        private int samples;
        private int streamingTransitionIndex;
        private int spectrumBinsIndex;
        private int windowFunctionIndex;

        public StandInTimebase()
        {
            // Times per division in 1, 2, 5 steps from 1 ns to 1000 s.
            var choices = new List<double>();
            for (var decade = -9; decade <= 2; decade++)
                foreach (var step in new[] { 1, 2, 5 })
                    choices.Add(step * Math.Pow(10, decade));
            choices.Add(1000);
            TimesPerDivision = choices;
            Reset();
        }

        /// <summary>
        /// Puts every setting back to the one the device starts with: 1 ms per division, 10 kS,
        /// streaming from 100 ms per division, 16 k spectrum bins and the first window function.
        /// </summary>
        public void Reset()
        {
            timePerDivisionIndex = IndexOfNearest(1e-3);
            samples = 10000;
            streamingTransitionIndex = IndexOfNearest(0.1);
            spectrumBinsIndex = 7;
            windowFunctionIndex = 0;
            Changed?.Invoke();
        }

        /// <summary>
        /// The index of the time per division offered nearest the given one, by ratio.
        /// </summary>
        public int IndexOfNearest(double timePerDivision)
        {
            var distances = TimesPerDivision.Select(c => Math.Abs(Math.Log(c / timePerDivision))).ToList();
            return distances.IndexOf(distances.Min());
        }

        /// <summary>
        /// Raised after any setting changes.
        /// </summary>
        public event Action Changed;

        public IReadOnlyList<double> TimesPerDivision { get; }

        /// <summary>
        /// The device's fastest sampling, in samples a second.
        /// </summary>
        public double MaxSampleRate => 1e9;

        public int MaxSamples => 100_000_000;

        public int TimePerDivisionIndex
        {
            get => timePerDivisionIndex;
            set => Update(ref timePerDivisionIndex, Math.Max(0, Math.Min(TimesPerDivision.Count - 1, value)));
        }

        public double TimePerDivision => TimesPerDivision[timePerDivisionIndex];

        public double CollectionTime => TimePerDivision * Divisions;

        /// <summary>
        /// The samples asked for; the device takes fewer when it cannot sample that fast.
        /// </summary>
        public int Samples
        {
            get => samples;
            set => Update(ref samples, Math.Max(1, Math.Min(MaxSamples, value)));
        }

        public int ActualSamples => (int)Math.Max(1, Math.Min(samples, Math.Round(CollectionTime * MaxSampleRate)));

        public double SampleInterval => CollectionTime / ActualSamples;

        public double SampleRate => 1 / SampleInterval;

        /// <summary>
        /// The time per division from which the device streams instead of capturing blocks.
        /// </summary>
        public int StreamingTransitionIndex
        {
            get => streamingTransitionIndex;
            set => Update(ref streamingTransitionIndex, Math.Max(0, Math.Min(TimesPerDivision.Count - 1, value)));
        }

        public double StreamingTransition => TimesPerDivision[streamingTransitionIndex];

        public bool IsStreaming => TimePerDivision >= StreamingTransition;

        /// <summary>
        /// The spectrum's bin counts the engine offers: powers of two from 128.
        /// </summary>
        public IReadOnlyList<uint> SpectrumBinChoices { get; } = Enumerable.Range(7, 14).Select(p => 1u << p).ToArray();

        public int SpectrumBinsIndex
        {
            get => spectrumBinsIndex;
            set => Update(ref spectrumBinsIndex, Math.Max(0, Math.Min(SpectrumBinChoices.Count - 1, value)));
        }

        public uint SpectrumBins => SpectrumBinChoices[spectrumBinsIndex];

        /// <summary>
        /// The window functions the engine applies before the spectrum is taken.
        /// </summary>
        public IReadOnlyList<string> WindowFunctions { get; } = new[] { "Blackman", "Gaussian", "Triangular", "Hamming", "Hann", "BlackmanHarris", "FlatTop", "Rectangular" };

        public int WindowFunctionIndex
        {
            get => windowFunctionIndex;
            set => Update(ref windowFunctionIndex, Math.Max(0, Math.Min(WindowFunctions.Count - 1, value)));
        }

        private void Update(ref int field, int value)
        {
            if (field == value)
                return;
            field = value;
            Changed?.Invoke();
        }
    }
}
