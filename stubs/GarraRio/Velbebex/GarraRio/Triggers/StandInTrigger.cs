// Stand-in for the engine's trigger: it holds the trigger settings it is given and reports them
// back; its sources and limits are those of the stand-in device.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Triggers
{
    public class StandInTrigger
    {
        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();

        /// <summary>
        /// Raised with the name of each setting that changes.
        /// </summary>
        public event Action<string> Changed;

        /// <summary>
        /// The device's inputs a trigger can watch.
        /// </summary>
        public IReadOnlyList<string> Sources { get; } = new[] { "A", "B", "C", "D" };

        /// <summary>
        /// The input range the thresholds may span, in volts either side of zero.
        /// </summary>
        public double ThresholdLimit => 20;

        /// <summary>
        /// The largest hysteresis, as a percentage of the input range.
        /// </summary>
        public double MaxHysteresis => 100;

        /// <summary>
        /// The longest pulse time and time delay, in seconds.
        /// </summary>
        public double MaxTime => 10;

        /// <summary>
        /// The smallest pulse time and time delay step the device resolves, in seconds.
        /// </summary>
        public double MinTime => 1e-6;

        /// <summary>
        /// A setting as last given; one never given reads as the fallback.
        /// </summary>
        public T Get<T>(string name, T fallback)
        {
            return settings.TryGetValue(name, out var value) ? (T)value : fallback;
        }

        public void Set<T>(string name, T value)
        {
            if (settings.TryGetValue(name, out var old) && Equals(old, value))
                return;
            settings[name] = value;
            Changed?.Invoke(name);
        }

        /// <summary>
        /// Forgets every setting given, so each reads as its fallback again, as the device starts.
        /// </summary>
        public void Reset()
        {
            var names = settings.Keys.ToList();
            settings.Clear();
            foreach (var name in names)
                Changed?.Invoke(name);
        }
    }
}
