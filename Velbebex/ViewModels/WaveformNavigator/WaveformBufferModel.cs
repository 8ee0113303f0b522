using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Velbebex.GarraRio.Capture;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>
    /// The buffers of the capture and the one shown: while capturing the newest, once stopped the
    /// one stepped to for playback. The waveform buffer toolbar and the navigator share it.
    /// </summary>
    public class WaveformBufferModel : IDisposable
    {
        private int selectedIndex = -1;

        public WaveformBufferModel(StandInCapture capture)
        {
            Capture = capture;
            Capture.Changed += OnCaptureChanged;
        }

        public StandInCapture Capture { get; }

        /// <summary>
        /// Raised after the buffers or the one shown change.
        /// </summary>
        public event Action Changed;

        public IReadOnlyList<StandInBuffer> Buffers => Capture.Buffers;

        public int Count => Capture.Buffers.Count;

        /// <summary>
        /// The index of the buffer shown, oldest first; -1 with none.
        /// </summary>
        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                value = Math.Max(Count == 0 ? -1 : 0, Math.Min(Count - 1, value));
                if (selectedIndex == value)
                    return;
                selectedIndex = value;
                Changed?.Invoke();
            }
        }

        /// <summary>
        /// The buffer shown as text: a line a sample, with its time and each captured channel's
        /// value, in seconds and volts, tab separated; null with none shown.
        /// </summary>
        public string ShownAsText()
        {
            var buffers = Buffers;
            if (selectedIndex < 0 || selectedIndex >= buffers.Count)
                return null;
            var buffer = buffers[selectedIndex];
            var waveforms = buffer.Waveforms.OrderBy(w => w.Key).Select(w => w.Value).ToList();
            // Adding zero writes a negative zero as 0.
            return string.Join("\n", Enumerable.Range(0, waveforms.Select(w => w.Length).DefaultIfEmpty(0).Min()).Select(i => string.Join("\t",
                new[] { i * buffer.SampleInterval }.Concat(waveforms.Select(w => w[i])).Select(v => (v + 0).ToString("G6", CultureInfo.InvariantCulture)))));
        }

        private void OnCaptureChanged()
        {
            selectedIndex = Capture.IsRunning || selectedIndex >= Count || selectedIndex < 0 ? Count - 1 : selectedIndex;
            Changed?.Invoke();
        }

        public void Dispose()
        {
            Capture.Changed -= OnCaptureChanged;
        }
    }
}
