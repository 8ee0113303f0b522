/*
 * Keeps one subject per event type, made on first use by either GetEvent or Publish, so
 * subscribers and publishers meet on it. Only events published after a subscription reach that
 * subscriber.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Velbebex.Common.Types.Events;

namespace Velbebex.Services.EventPublishers
{
    public class EventPublisher : IEventPublisher
    {
        private readonly ConcurrentDictionary<Type, object> subjects = new ConcurrentDictionary<Type, object>();

        public IObservable<TEvent> GetEvent<TEvent>()
        {
            return Subject<TEvent>().AsObservable();
        }

        public void Publish<TEvent>(TEvent sampleEvent)
        {
            Subject<TEvent>().OnNext(sampleEvent);
        }

        private ISubject<TEvent> Subject<TEvent>()
        {
            // Synchronize serializes OnNext calls made from different threads.
            return (ISubject<TEvent>)subjects.GetOrAdd(typeof(TEvent), _ => System.Reactive.Subjects.Subject.Synchronize(new Subject<TEvent>()));
        }
    }
}
