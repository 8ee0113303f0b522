using System;
using Velbebex.MVVM.IoC;

namespace SerialDecodingViews
{
    public static class StringFormatter
    {
        /// <summary>
        /// Attempts to combine the preferred format string provided along with the argument string provided.
        /// If the preferred format string fails to create a combined string, the argumentString is returned.
        /// This method will return null if both strings are null.
        /// </summary>
        public static string FormatWithFallback(string argument, string preferredFormat)
        {
            var argumentString = argument;

            // A null argument returns null whatever the format is.
            if (null != argumentString)
            {
                if (null != preferredFormat)
                {
                    try
                    {
                        var combinedString = String.Format(preferredFormat, argumentString);

                        // When the format has no placeholder, the result equals the format and the
                        // fallback is used.
                        if (!combinedString.Equals(preferredFormat))
                        {
                            return combinedString;
                        }
                    }
                    catch (FormatException)
                    {
                    }
                }

                //Just assume the parsing thing wasn't required, and return the picked up value.
                return "{}" + argument;
            }

            return null;
        }
    }
}
