using System;

namespace Velbebex.Common.Types.Events
{
    /// <summary>
    /// Passes events between parts that do not know each other: what is published is seen by
    /// every subscriber to its type at that time.
    /// </summary>
    public interface IEventPublisher
    {
        IObservable<TEvent> GetEvent<TEvent>();

        void Publish<TEvent>(TEvent sampleEvent);
    }
}
