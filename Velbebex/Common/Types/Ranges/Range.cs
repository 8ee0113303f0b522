namespace Velbebex.Common.Types.Ranges
{
    public class Range<T>
    {
        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public T Min { get; }

        public T Max { get; }

        private T _smallestAbsolute;

        /// <summary>
        /// The smallest step a value in the range takes, when one is set.
        /// </summary>
        public T SmallestAbsolute
        {
            get => _smallestAbsolute;
            set
            {
                _smallestAbsolute = value;
                IsSmallestAbsoluteSet = true;
            }
        }

        public bool IsSmallestAbsoluteSet { get; private set; }
    }
}
