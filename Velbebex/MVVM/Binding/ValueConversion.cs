/*
 * Converts a bound value to a property's type, reporting failure instead of throwing. Nullable
 * targets are handled through their underlying type, and only the listed conversion errors are
 * caught.
 */
using System;
using System.Globalization;

namespace Velbebex.MVVM.Binding
{
    internal static class ValueConversion
    {
        /// <summary>
        /// The value as the given type; false when it cannot be converted (text that is not a
        /// number, for instance).
        /// </summary>
        public static bool TryConvert(object value, Type type, out object converted)
        {
            // Stays null when the conversion fails, so callers get null with false.
            converted = null;
            // Strips Nullable<T>, so "12" converted to int? goes through ChangeType to int and
            // comes back as a boxed 12.
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                // A null value gives the default of a plain value type (int gives 0) and null for
                // Nullable or reference types.
                if (value == null)
                    converted = type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
                else if (type.IsInstanceOfType(value))
                    converted = value;
                else if (target == typeof(string))
                    converted = Convert.ToString(value, CultureInfo.CurrentCulture);
                else if (target.IsEnum)
                    converted = value is string text ? Enum.Parse(target, text) : Enum.ToObject(target, value);
                else
                    converted = Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                // Other exception types propagate to the caller.
                return false;
            }
        }
    }
}
