using System;
using System.Collections.Generic;

namespace Velbebex.Services.Engineering
{
    /// <summary>
    /// Turns calculator key input (digits, "-", the decimal separator, "Bak", "Mag0".."Mag3" or
    /// a prefix letter) into a value and the unit it is typed in.
    /// </summary>
    public interface IReactor : IDisposable
    {
        IObserver<string> Input { get; }

        /// <summary>
        /// The text shown for the value: what was typed, or the bound value in the unit shown.
        /// </summary>
        string Value { get; }

        /// <summary>
        /// The unit the value is shown in, with its SI prefix ("mV").
        /// </summary>
        string Unit { get; }

        /// <summary>
        /// The prefixed units a value can be typed in, smallest first.
        /// </summary>
        IList<string> Magnitudes { get; }

        event Action<string> ValueChanged;

        event Action<string> UnitChanged;

        /// <summary>
        /// Drops what was typed and its errors; the value and unit are raised again if asked.
        /// </summary>
        void Reset(bool notify);
    }
}
