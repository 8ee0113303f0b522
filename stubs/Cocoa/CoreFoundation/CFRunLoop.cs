// Stand-in for the macOS CoreFoundation type CFRunLoop, headless: one loop a thread, which performs its sources on each turn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CoreFoundation
{
    public partial class CFRunLoop
    {
        [ThreadStatic]
        private static CFRunLoop current;

        /// <summary>
        /// How long the loop waits between two turns when it is not stopped.
        /// </summary>
        private static readonly TimeSpan TurnInterval = TimeSpan.FromMilliseconds(100);

        private readonly List<(CFRunLoopSource Source, string Mode)> sources = new List<(CFRunLoopSource, string)>();
        private bool stopped;

        public static string ModeDefault => "kCFRunLoopDefaultMode";

        public static CFRunLoop Current => current ??= new CFRunLoop();

        public void AddSource(CFRunLoopSource source, string mode)
        {
            lock (sources)
            {
                if (!sources.Contains((source, mode))) sources.Add((source, mode));
            }
        }

        public void RemoveSource(CFRunLoopSource source, string mode)
        {
            lock (sources) sources.Remove((source, mode));
        }

        /// <summary>
        /// Runs the loop in the default mode until Stop is called.
        /// </summary>
        public void Run()
        {
            lock (sources) stopped = false;
            while (true)
            {
                CFRunLoopSource[] due;
                lock (sources)
                {
                    if (stopped) return;
                    due = sources.Where(s => s.Mode == ModeDefault).Select(s => s.Source).ToArray();
                }
                foreach (var source in due) source.Perform();
                lock (sources)
                {
                    if (!stopped) Monitor.Wait(sources, TurnInterval);
                }
            }
        }

        public void Stop()
        {
            lock (sources)
            {
                stopped = true;
                Monitor.PulseAll(sources);
            }
        }
    }
}
