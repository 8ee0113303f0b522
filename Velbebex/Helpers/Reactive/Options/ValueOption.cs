/*
 * Holds a value in a BehaviorSubject, so a subscriber gets the current value when it subscribes
 * and then each change. Changes are judged by EqualityComparer<T>.Default, so an equal but
 * distinct object counts as a change only where T keeps reference equality.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Velbebex.Interfaces.Reactive.Options;

namespace Velbebex.Helpers.Reactive.Options
{
    public class ValueOption<T> : IValueOption<T>
    {
        private readonly BehaviorSubject<T> value;

        public ValueOption(T initialValue)
        {
            value = new BehaviorSubject<T>(initialValue);
        }

        public T CurrentValue
        {
            get => value.Value;
            set
            {
                // Setting the value it already holds tells no one.
                if (!EqualityComparer<T>.Default.Equals(this.value.Value, value))
                    this.value.OnNext(value);
            }
        }

        /// <summary>
        /// Disposing the returned subscription stops the observer getting values.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer) => value.Subscribe(observer);
    }
}
