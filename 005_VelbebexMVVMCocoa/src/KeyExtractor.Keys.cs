using System.Collections.Generic;

namespace Velbebex.MVVM.Cocoa
{
    public static partial class KeyExtractor
    {
        // The macOS virtual key codes of the function keys, whose characters are not printable.
        private static readonly Dictionary<ushort, string> FunctionKeys = new Dictionary<ushort, string>
        {
            { 122, "F1" }, { 120, "F2" }, { 99, "F3" }, { 118, "F4" }, { 96, "F5" }, { 97, "F6" },
            { 98, "F7" }, { 100, "F8" }, { 101, "F9" }, { 109, "F10" }, { 103, "F11" }, { 111, "F12" },
        };

        /// <summary>
        /// The name of a function key, otherwise the key's character in upper case.
        /// </summary>
        private static string ConvertVirtualKeyToKeyString(ushort keyCode, string character)
        {
            return FunctionKeys.TryGetValue(keyCode, out var name) ? name : (character ?? "").ToUpperInvariant();
        }
    }
}
