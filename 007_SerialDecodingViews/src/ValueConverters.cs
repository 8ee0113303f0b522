/*
 * Turns bound values into display strings and converts the library Color into AppKit and
 * CoreGraphics colors. Most formatters take an object array, read its first element as an
 * engineering number or range, and return either a resource string at a fixed precision or a
 * literal resource key such as "CommonTerms.Empty" when the cast fails. FormatPortThreshold checks
 * an enable flag and then reuses FormatEngineeringNumber. Both color methods share one private
 * Convert that scales each channel and hands the results to a factory.
 */
using System;
using System.Linq;
using AppKit;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Ranges;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;


namespace SerialDecodingViews
{
    /// <summary>
    /// A static Converter helper class
    /// </summary>
    public static class ValueConverters
    {
        #region ReadOnlys

        /// <summary>
        /// This is resolved in a static field initializer, so a failure here surfaces as a
        /// TypeInitializationException on first use of any member of this class.
        /// </summary>
        private static readonly Velbebex.MVVM.Resources.Localizer localizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.Resources.Localizer>("VelbebexIoC.DefaultInstanceName");

        #endregion 

        #region Static Methods
        #region Engineering Number Converters

        /// <summary>
        /// EngineeringNumberToStringAsItIsConverter
        /// </summary>
        public static Func<object[], string> CreateEngineeringFormatter(int precision)
        {
            // The closure captures precision, so each call returns an independent formatter; an
            // empty values array throws IndexOutOfRangeException when the formatter runs.
            return new Func<object[], string>(delegate (object[] values)
            {
                Velbebex.Common.Types.Engineering.EngineeringNumber engNum = values[0] as Velbebex.Common.Types.Engineering.EngineeringNumber;
                // A null or non-EngineeringNumber element gives null from the as-cast, so the
                // formatter returns the empty key instead of throwing.
                if ((engNum != null)) { return engNum.ToResourceString(precision, false); } else { return "CommonTerms.Empty"; }
            });
        }

        /// <summary>
        /// EngineeringNumberToStringPositiveOnlyConverter
        /// </summary>
        public static string FormatEngineeringNumber(object[] values)
        {
            // Same pattern as the formatter factory, with a fixed precision of 2;
            // FormatEngineeringNumberPlain below uses 0.
            Velbebex.Common.Types.Engineering.EngineeringNumber engNum = values[0] as Velbebex.Common.Types.Engineering.EngineeringNumber;
            if ((engNum != null)) { return engNum.ToResourceString(2, false); } else { return "CommonTerms.Empty"; }
        }

        /// <summary>
        /// EngineeringNumberToStringConverter
        /// </summary>
        public static string FormatEngineeringNumberPlain(object[] values)
        {
            Velbebex.Common.Types.Engineering.EngineeringNumber engNum = values[0] as Velbebex.Common.Types.Engineering.EngineeringNumber;
            if ((engNum != null)) { return engNum.ToResourceString(0, false); } else { return "CommonTerms.Empty"; }
        }

        /// <summary>
        /// Engineering number to multiplier string converter.
        /// </summary>
        public static string FormatEngineeringNumberText(object[] values)
        {
            Velbebex.Common.Types.Engineering.EngineeringNumber engNum = values[0] as Velbebex.Common.Types.Engineering.EngineeringNumber;
            // The fallback keeps the same "{}x " prefix, so a missing value reads like a zero
            // multiplier rather than an empty key.
            if ((engNum != null)) { return "{}x " + engNum.ToString(2, true, true); } else { return "{}x 0.00"; }
        }

        /// <summary>
        /// RangeEngineeringNumberToStringConverter.
        /// </summary>
        public static string FormatEngineeringRange(object[] values)
        {
            Range<EngineeringNumber> rangeEngNum = values[0] as Range<EngineeringNumber>;
            // The range is formatted through the extension method with precision 0 and true as its
            // third argument.
            if ((rangeEngNum != null)) { return Velbebex.Helpers.Extensions.Engineering.RangeEngineeringNumberExtensions.ToResourceString(rangeEngNum, 0, true); } else { return "CommonTerms.Empty"; }
        }

        /// <summary>
        /// Port threshold to string converter
        /// </summary>
        internal static string FormatPortThreshold(object[] values)
        {
            // This is an unboxing cast: values[0] must be a boxed Boolean, otherwise it throws
            // NullReferenceException or InvalidCastException.
            Boolean isEnabled = (Boolean)values[0];
            if ((isEnabled == false) || (values[1] == null)) { return "Channel.MSOPortThresholdOff"; }
            // FormatEngineeringNumber reads index 0, so the threshold is wrapped alone in a new
            // array and is shown at precision 2.
            object[] thresholdValues = new Object[1];
            thresholdValues[0] = values[1];
            return FormatEngineeringNumber(thresholdValues);
        }

        #endregion

        #region Other Converters

        /// <summary>
        /// ResEnhanceOptionTypeToLocalisedStringConverter.
        /// </summary>
        internal static string FormatEnhanceOption(object[] values)
        {
            if (values[0] != null)
            {
                // The value's ToString text has every occurrence of one character replaced by
                // another, and the result is appended to the key prefix.
                return "Toolbars.ChannelResEnhanceOptionValue" + values[0].ToString().Replace((char)ConstantTable.a(49), (char)ConstantTable.a(146));
            }

            return "CommonTerms.Empty";
        }

        /// <summary>
        /// Convertes the Velbebex.Common.Types.Drawing.Color into AppKit.NSColor
        /// </summary>
        public static NSColor ToNativeColor(Color color)
        {
            // NSColor.FromRgba is passed as a method group and matches the four-nfloat factory
            // signature.
            return Convert(color, NSColor.FromRgba);
        }

        /// <summary>
        /// Convertes the Velbebex.Common.Types.Drawing.Color into CoreGraphics.CGColor
        /// </summary>
        public static CoreGraphics.CGColor ToCoreGraphicsColor(Color color)
        {
            return Convert(color, (r, g, b, a) => new CoreGraphics.CGColor(r, g, b, a));
        }

        /// <summary>
        /// Conversion helper
        /// </summary>
        private static T Convert<T>(Color color, Func<nfloat, nfloat, nfloat, nfloat, T> factory)
        {
            // All four channels use the same divisor from ConstantTable.c(44), and the factory
            // receives them in red, green, blue, alpha order.
            nfloat red = color.R / ConstantTable.c(44);
            nfloat green = color.G / ConstantTable.c(44);
            nfloat blue = color.B / ConstantTable.c(44);
            nfloat alpha = color.A / ConstantTable.c(44);
            return factory(red, green, blue, alpha);
        }

        #endregion

        /// <summary>
        /// Truncates the string to the given maximum length.
        /// </summary>
        public static string TruncateString(int length, string text)
        {
            // A null text passes through as null rather than throwing.
            if (null == text)
            {
                return null;
            }

            // Math.Min keeps Substring in range: length 2 on "abc" gives "ab", length 10 gives
            // "abc"; a negative length still throws ArgumentOutOfRangeException.
            return text.Substring(0, Math.Min(length, text.Length));
        }

        #endregion
    }
}
