// Stand-in for the engine's capture: while running it takes a waveform of each enabled channel
// from the stand-in device, at the timebase in force, at a steady pace into a circular set of
// buffers, which stay for playback once stopped; a file loaded puts its own in their place.
// Its auto setup fits the channels and the timebase to the signals captured.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velbebex.GarraRio.Channels;
using Velbebex.GarraRio.Timebase;

namespace Velbebex.GarraRio.Capture
{
    public class StandInCapture : IDisposable
    {
        private readonly List<StandInBuffer> buffers = new List<StandInBuffer>();
        private readonly object gate = new object();
        private Timer timer;
        private SynchronizationContext context;
        private int maxBuffers = 32;
        private int captured;

        /// <summary>
        /// A capture over a stand-in device's own channels and timebase.
        /// </summary>
        public StandInCapture()
            : this(StandInChannels.Create(), new StandInTimebase())
        {
        }

        public StandInCapture(IReadOnlyList<StandInChannel> channels, StandInTimebase timebase)
        {
            Channels = channels;
            Timebase = timebase;
        }

        public IReadOnlyList<StandInChannel> Channels { get; }

        public StandInTimebase Timebase { get; }

        /// <summary>
        /// Raised after a start, a stop, a capture or a change of the buffer count, on the
        /// synchronization context that started the capture.
        /// </summary>
        public event Action Changed;

        /// <summary>
        /// The time between captures.
        /// </summary>
        public TimeSpan Interval { get; set; } = TimeSpan.FromMilliseconds(500);

        public bool IsRunning { get; private set; }

        public int MinBuffers => 1;

        public int BufferLimit => 10000;

        public int MaxBuffers
        {
            get => maxBuffers;
            set
            {
                value = Math.Max(MinBuffers, Math.Min(BufferLimit, value));
                lock (gate)
                {
                    if (maxBuffers == value)
                        return;
                    maxBuffers = value;
                    if (buffers.Count > value)
                        buffers.RemoveRange(0, buffers.Count - value);
                }
                Raise();
            }
        }

        /// <summary>
        /// The buffers held, oldest first.
        /// </summary>
        public IReadOnlyList<StandInBuffer> Buffers
        {
            get
            {
                lock (gate)
                    return buffers.ToArray();
            }
        }

        /// <summary>
        /// Starts capturing: the first capture is taken at once, the others at each interval.
        /// Starting clears the buffers of the last run.
        /// </summary>
        public void Start()
        {
            if (IsRunning)
                return;
            context = SynchronizationContext.Current;
            lock (gate)
                buffers.Clear();
            IsRunning = true;
            Take();
            timer = new Timer(_ => Post(Take), null, Interval, Interval);
        }

        public void Stop()
        {
            if (!IsRunning)
                return;
            IsRunning = false;
            timer?.Dispose();
            timer = null;
            Raise();
        }

        /// <summary>
        /// Stops capturing and holds the buffers given, those of a file loaded, in place of the
        /// buffers held.
        /// </summary>
        public void Load(IEnumerable<StandInBuffer> loaded)
        {
            Stop();
            lock (gate)
            {
                buffers.Clear();
                buffers.AddRange(loaded);
            }
            Raise();
        }

        /// <summary>
        /// Sets the channels and the timebase up for the signals of the latest buffer, or of a
        /// capture taken now when there is none. Each captured channel still enabled gets the
        /// smallest range that holds its peaks. The timebase gets the time per division nearest
        /// to one whose ten divisions hold two cycles of the first of them with a signal, its
        /// period taken from its crossings of its middle. Gives the first of them and its signal's
        /// middle, for the trigger; -1 when there is none.
        /// </summary>
        public int AutoSetup(out double middle)
        {
            var buffer = Buffers.LastOrDefault() ?? StandInBuffer.Capture(0, DateTime.Now, Timebase.TimePerDivision, Channels);
            var first = -1;
            var timebaseSet = false;
            middle = 0;
            foreach (var channel in Channels.Where(c => c.IsEnabled && buffer.Waveforms.ContainsKey(c.Index)))
            {
                var samples = buffer.Waveforms[channel.Index];
                var peak = samples.Max(Math.Abs);
                var fit = channel.Ranges.ToList().FindIndex(r => r >= peak);
                channel.RangeIndex = fit < 0 ? channel.Ranges.Count - 1 : fit;
                var level = (samples.Max() + samples.Min()) / 2;
                if (first < 0)
                {
                    first = channel.Index;
                    middle = level;
                }
                var crossings = Enumerable.Range(1, samples.Length - 1).Where(i => samples[i - 1] < level != samples[i] < level).ToList();
                if (!timebaseSet && crossings.Count > 1)
                {
                    var period = 2.0 * (crossings.Last() - crossings[0]) / (crossings.Count - 1) * buffer.SampleInterval;
                    Timebase.TimePerDivisionIndex = Timebase.IndexOfNearest(2 * period / StandInTimebase.Divisions);
                    timebaseSet = true;
                }
            }
            return first;
        }

        private void Take()
        {
            if (!IsRunning)
                return;
            lock (gate)
            {
                captured++;
                buffers.Add(StandInBuffer.Capture(captured, DateTime.Now, Timebase.TimePerDivision, Channels));
                if (buffers.Count > maxBuffers)
                    buffers.RemoveAt(0);
            }
            Raise();
        }

        private void Post(Action action)
        {
            if (context != null)
                context.Post(_ => action(), null);
            else
                action();
        }

        /// <summary>
        /// Tells of a change, one at a time: with no context to post to, a capture taken on the
        /// timer's thread would otherwise be told while a stop is.
        /// </summary>
        private void Raise()
        {
            lock (gate)
                Changed?.Invoke();
        }

        public void Dispose()
        {
            Stop();
        }
    }

    /// <summary>
    /// One capture: its number in the run, when it was taken, the time per division it was taken
    /// at, and the samples of each channel captured, in volts, taken at even intervals over the
    /// ten divisions.
    /// </summary>
    public class StandInBuffer
    {
        public const int Length = 256;

        public StandInBuffer(int number, DateTime timestamp, double timePerDivision, IReadOnlyDictionary<int, double[]> waveforms)
        {
            Number = number;
            Timestamp = timestamp;
            TimePerDivision = timePerDivision;
            Waveforms = waveforms;
        }

        /// <summary>
        /// What the stand-in device gives: on each enabled channel its input's sine wave of two
        /// cycles over the ten divisions, starting at a phase that moves on with each capture.
        /// </summary>
        public static StandInBuffer Capture(int number, DateTime timestamp, double timePerDivision, IEnumerable<StandInChannel> channels)
        {
            var waveforms = channels.Where(c => c.IsEnabled).ToDictionary(c => c.Index, c =>
                Enumerable.Range(0, Length).Select(i => c.InputPeak * Math.Sin(4 * Math.PI * i / Length + number * 0.5)).ToArray());
            return new StandInBuffer(number, timestamp, timePerDivision, waveforms);
        }

        public int Number { get; }

        public DateTime Timestamp { get; }

        public double TimePerDivision { get; }

        /// <summary>
        /// The time between two samples, in seconds.
        /// </summary>
        public double SampleInterval => TimePerDivision * StandInTimebase.Divisions / Length;

        /// <summary>
        /// Each captured channel's samples in volts, by the channel's index.
        /// </summary>
        public IReadOnlyDictionary<int, double[]> Waveforms { get; }

        /// <summary>
        /// Connect detection on a channel's captured signal: one that varies is connected, a flat
        /// one is not; null when the channel was not captured.
        /// </summary>
        public bool? IsConnected(int channel)
        {
            return Waveforms.TryGetValue(channel, out var samples) ? samples.Any(v => v != samples[0]) : (bool?)null;
        }

        /// <summary>
        /// The first captured channel's samples, scaled to between -1 and 1 for a thumbnail; none
        /// when no channel was captured.
        /// </summary>
        public IReadOnlyList<double> Samples
        {
            get
            {
                var first = Waveforms.OrderBy(w => w.Key).Select(w => w.Value).FirstOrDefault() ?? new double[0];
                var peak = first.Select(Math.Abs).DefaultIfEmpty(0).Max();
                return peak == 0 ? first : first.Select(v => v / peak).ToArray();
            }
        }
    }
}
