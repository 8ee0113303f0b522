using AppKit;

namespace Velbebex.MVVM.Cocoa
{
    public static partial class KeyExtractor
    {
        public const string ControlKey = "⌃";
        public const string CommandKey = "⌘";
        public const string AlternateKey = "⌥";
        public const string ShiftKey = "⇧";

        /// <summary>
        /// Gets a string description for a key press, given a description of the
        /// key event.
        /// </summary>
        /// <returns>The key combination.</returns>
        /// <param name="e">The description of the key event in platform specific terms.</param>
        public static string GetKeyCombination(NSEvent e)
        {
            string key = "";
            var modifiers = e.ModifierFlags;
            var character = e.CharactersIgnoringModifiers;
            if (e.KeyCode == 96)  // F5 key
                character = "";
            var c = character;

            if ((modifiers & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask)
            {
                key += CommandKey;
            }
            if ((modifiers & NSEventModifierMask.AlternateKeyMask) == NSEventModifierMask.AlternateKeyMask)
            {
                key += AlternateKey;
            }
            if ((modifiers & NSEventModifierMask.ControlKeyMask) == NSEventModifierMask.ControlKeyMask)
            {
                key += ControlKey;
            }
            if ((modifiers & NSEventModifierMask.ShiftKeyMask) == NSEventModifierMask.ShiftKeyMask)
            {
                key += ShiftKey;
            }
            key += ConvertVirtualKeyToKeyString(e.KeyCode, c);
            return key;
        }
    }
}
