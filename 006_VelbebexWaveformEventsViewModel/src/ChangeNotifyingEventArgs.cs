/*
 * Carries a value before and after one change, fixed at construction, so change handlers can
 * compare the old value with the new one.
 */
namespace Velbebex.WaveformEvents.ViewModel
{
    public class ChangeNotifyingEventArgs<T>
    {
        private readonly T _originalValue;
        private readonly T _newValue;

        public ChangeNotifyingEventArgs(T originalValue, T newValue)
        {
            _originalValue = originalValue;
            _newValue = newValue;
        }

        public T OriginalValue
        {
            get { return _originalValue; }
        }

        public T NewValue
        {
            get { return _newValue; }
        }
    }
}
