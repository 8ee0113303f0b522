/*
 * Holds one struct value and raises Changing and Changed events around each real change to it. The
 * Value setter ignores an assignment equal to the current value. Otherwise it builds one args
 * object holding the old and new values, raises Changing while Value still holds the old value,
 * stores the new value, then raises Changed with the same args. Subscriptions to both events go
 * through compare-and-swap loops over the delegate fields.
 */
using System;

namespace Velbebex.WaveformEvents.ViewModel
{
    public class ChangeNotifyingValue<T> where T : struct
    {
        private T _value;
        private EventHandler<ChangeNotifyingEventArgs<T>> _changing;
        private EventHandler<ChangeNotifyingEventArgs<T>> _changed;

        public ChangeNotifyingValue(T intialValue)
        {
            _value = intialValue;
        }

        public T Value
        {
            get { return _value; }
            set
            {
                // Equality uses Equals. If Value is 5, setting 5 raises nothing. Setting 7 raises
                // Changing with (5, 7), stores 7, then raises Changed with the same args. If a
                // Changing handler throws, the new value is not stored.
                if (!value.Equals(_value))
                {
                    var eventArgs = new ChangeNotifyingEventArgs<T>(_value, value);
                    OnChanging(eventArgs);
                    _value = value;
                    OnChanged(eventArgs);
                }
            }
        }

        protected void OnChanging(ChangeNotifyingEventArgs<T> eventArgs)
        {
            // The local copy means that a handler removed by another thread after the null check
            // cannot turn this call into a null invocation.
            var handler = _changing;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        protected void OnChanged(ChangeNotifyingEventArgs<T> eventArgs)
        {
            var handler = _changed;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        public event EventHandler<ChangeNotifyingEventArgs<T>> Changing
        {
            add
            {
                EventHandler<ChangeNotifyingEventArgs<T>> combined;
                EventHandler<ChangeNotifyingEventArgs<T>> original;
                // Builds the new invocation list from a snapshot and publishes it only if the
                // field still holds that snapshot. If another thread changed the field in between,
                // CompareExchange returns a different delegate and the loop retries, so no
                // concurrent add or remove is lost. The remove accessor and the Changed event use
                // the same loop.
                do
                {
                    original = _changing;
                    combined = (EventHandler<ChangeNotifyingEventArgs<T>>) Delegate.Combine(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref _changing, combined, original) != original);
            }
            remove
            {
                EventHandler<ChangeNotifyingEventArgs<T>> combined;
                EventHandler<ChangeNotifyingEventArgs<T>> original;
                do
                {
                    original = _changing;
                    combined = (EventHandler<ChangeNotifyingEventArgs<T>>) Delegate.Remove(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref _changing, combined, original) != original);
            }
        }

        public event EventHandler<ChangeNotifyingEventArgs<T>> Changed
        {
            add
            {
                EventHandler<ChangeNotifyingEventArgs<T>> combined;
                EventHandler<ChangeNotifyingEventArgs<T>> original;
                do
                {
                    original = _changed;
                    combined = (EventHandler<ChangeNotifyingEventArgs<T>>) Delegate.Combine(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref _changed, combined, original) != original);
            }
            remove
            {
                EventHandler<ChangeNotifyingEventArgs<T>> combined;
                EventHandler<ChangeNotifyingEventArgs<T>> original;
                do
                {
                    original = _changed;
                    combined = (EventHandler<ChangeNotifyingEventArgs<T>>) Delegate.Remove(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref _changed, combined, original) != original);
            }
        }
    }
}
