using System;

namespace Velbebex.Interfaces.Reactive.Options
{
    /// <summary>
    /// A value that tells its subscribers its current value and every change.
    /// </summary>
    public interface IValueOption<T> : IObservable<T>
    {
        T CurrentValue { get; set; }
    }
}
