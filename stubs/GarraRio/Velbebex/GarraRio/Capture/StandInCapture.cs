// Stand-in for the engine's capture: while running it takes a waveform from the stand-in device
// at a steady pace into a circular set of buffers, which stay for playback once stopped.
using System;
using System.Collections.Generic;
using System.Threading;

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

        private void Take()
        {
            if (!IsRunning)
                return;
            lock (gate)
            {
                captured++;
                buffers.Add(new StandInBuffer(captured, DateTime.Now));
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

        private void Raise()
        {
            Changed?.Invoke();
        }

        public void Dispose()
        {
            Stop();
        }
    }

    /// <summary>
    /// One captured waveform: its number in the run, when it was taken, and its samples, which
    /// the stand-in device makes a sine wave of two cycles starting at a phase that moves on with
    /// each capture.
    /// </summary>
    public class StandInBuffer
    {
        public const int Length = 256;

        public StandInBuffer(int number, DateTime timestamp)
        {
            Number = number;
            Timestamp = timestamp;
            var samples = new double[Length];
            for (var i = 0; i < Length; i++)
                samples[i] = Math.Sin(4 * Math.PI * i / Length + number * 0.5);
            Samples = samples;
        }

        public int Number { get; }

        public DateTime Timestamp { get; }

        /// <summary>
        /// The samples, between -1 and 1.
        /// </summary>
        public IReadOnlyList<double> Samples { get; }
    }
}
