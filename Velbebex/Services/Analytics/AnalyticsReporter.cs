using System;
using System.Collections.Generic;
using Velbebex.Interfaces.Analytics;

namespace Velbebex.Services.Analytics
{
    /// <summary>
    /// Keeps the analytics events of this run on this machine. Nothing is sent anywhere.
    /// </summary>
    public static class AnalyticsReporter
    {
        private static readonly List<AnalyticsEvent> events = new List<AnalyticsEvent>();

        /// <summary>
        /// The environment the events of this run are reported with; set when the session begins.
        /// </summary>
        public static IEnvironment Environment { get; private set; }

        public static void BeginSession(IEnvironment environment)
        {
            Environment = environment;
        }

        public static void PostTimedEvent(string name, TimeSpan duration, string category)
        {
            lock (events)
                events.Add(new AnalyticsEvent(name, category, duration));
        }

        public static IReadOnlyList<AnalyticsEvent> Events
        {
            get
            {
                lock (events)
                    return events.ToArray();
            }
        }
    }

    public class AnalyticsEvent
    {
        public AnalyticsEvent(string name, string category, TimeSpan duration)
        {
            Name = name;
            Category = category;
            Duration = duration;
        }

        public string Name { get; }

        public string Category { get; }

        public TimeSpan Duration { get; }
    }
}
