/*
 * Converts theme colors and images between the shared Velbebex types and AppKit/CoreGraphics
 * types, and supplies CGImage-backed icon classes with their providers. A themed color starts as a
 * ThemeArgs value: GetThemedColor looks up a color string through the localizer for the current
 * theme, falling back step by step. ResourceColorStringConverter then turns that string into
 * bytes, which become a CGColor or NSColor. The icon subclasses hand image conversion to
 * ToCGImage, and each provider's CreateThemedIcon builds the matching subclass. The localizer is
 * resolved once, when the class initializes, and every color lookup shares it.
 */
using System;
using CoreGraphics;
using AppKit;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;

#nullable enable

namespace SerialDecodingViews
{
    public static partial class ThemeColorExtensions
    {
        /// <summary>
        /// Byte indices assume ARGB order, with alpha at 0 and red, green and blue at 1 to 3; for a
        /// three-byte RGB array, ALPHA_OFFSET shifts each color index down by one.
        /// </summary>
        private const int COLOR_ALPHA_INDEX = 0;
        private const int COLOR_RED_INDEX = 1;
        private const int COLOR_GREEN_INDEX = 2;
        private const int COLOR_BLUE_INDEX = 3;
        private const int ALPHA_OFFSET = 1;
        private const int COMPONENT_COUNT_NO_ALPHA = 3;
        private const int COMPONENT_COUNT_WITH_ALPHA = 4;
        private const int NATIVE_COLOR_SCALING = 255;

        private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

        public static CGColor ToCGColor(this ThemeArgs themeArgs)
        {
            // The bytes are scaled to 0..1 and then reordered from ARGB into CGColor's red, green,
            // blue, alpha arguments; index 3 is read, so four bytes are needed here.
            var bytes = ResourceColorStringConverter.ToByteArray(GetThemedColor(themeArgs, Theme.CurrentTheme));
            var components = bytes.ToCGFloatArray();
            return new CGColor(components[COLOR_RED_INDEX], components[COLOR_GREEN_INDEX], components[COLOR_BLUE_INDEX], components[COLOR_ALPHA_INDEX]);
        }

        public static NSColor ToNSColor(this ThemeArgs themeArgs)
        {
            // Goes through the byte-array ToNSColor, which takes either three or four bytes.
            var bytes = ResourceColorStringConverter.ToByteArray(GetThemedColor(themeArgs, Theme.CurrentTheme));
            return bytes.ToNSColor();
        }

        public static CGColor ToCGColorFromNSColor(this NSColor color)
        {
            // Components are read directly only from non-named colors; named colors are first
            // converted to generic RGB so that GetComponents yields numeric values.
            if (color.ColorSpaceName != (string)NSColorSpace.Named)
            {
                color.GetComponents(out var components);
                return new CGColor(color.ColorSpace.ColorSpace, components);
            }
            else
            {
                var newColor = color.ToRGB();
                newColor.GetComponents(out var components);
                return new CGColor(newColor.ColorSpace.ColorSpace, components);
            }
        }

        /// <summary>
        /// The generic RGB conversion is what lets ToVelbebexColor read the Red, Green, Blue and
        /// Alpha component properties.
        /// </summary>
        private static NSColor ToRGB(this NSColor color)
            => color.UsingColorSpace(NSColorSpace.GenericRGBColorSpace);

        public static CGColor ToCGColorFromColor(this Color color)
        {
            // Routing through the NSColor path means the result carries the NSColor's color space.
            var nsColor = NSColor.FromRgba(color.R, color.G, color.B, color.A);
            return nsColor.ToCGColorFromNSColor();
        }

        public static Color ToVelbebexColor(this NSColor color)
        {
            var ns = color.ToRGB();
            // Scaling truncates rather than rounds: a component of 0.5 gives 127.5, stored as 127.
            int a = (int)(ns.AlphaComponent * NATIVE_COLOR_SCALING);
            int r = (int)(ns.RedComponent * NATIVE_COLOR_SCALING);
            int g = (int)(ns.GreenComponent * NATIVE_COLOR_SCALING);
            int b = (int)(ns.BlueComponent * NATIVE_COLOR_SCALING);

            return Color.FromArgb(a, r, g, b);
        }

        public static Color ToVelbebexColorFromCGColor(this CGColor color)
        {
            var c = color.Components;
            // Components are read in red, green, blue, alpha order, so the CGColor must be in an
            // RGB space with alpha as its fourth component.
            int a = (int)(c[3] * NATIVE_COLOR_SCALING);
            int r = (int)(c[0] * NATIVE_COLOR_SCALING);
            int g = (int)(c[1] * NATIVE_COLOR_SCALING);
            int b = (int)(c[2] * NATIVE_COLOR_SCALING);
            return Color.FromArgb(a, r, g, b);
        }

        private static string GetThemedColor(ThemeArgs colorVariant, ThemeSetting theme)
        {
            // The first key joins the theme and variant names, for example
            // "<theme>Theme.<variant>". On a miss it tries the same variant under DefaultTheme,
            // then DefaultTheme.ApplicationForegroundColor.
            var data = FindColor($"{theme.ToString()}Theme.{colorVariant.ToString()}");
            if (data == null)
            {
                data = FindColor($"DefaultTheme.{colorVariant.ToString()}") ??
                    FindColor("DefaultTheme.ApplicationForegroundColor");
            }
            if (data == null)
            {
                // Final fallback, opaque white, so the method never returns null.
                data = "rgba(255, 255, 255, 1.000)";
            }
            return data;
        }

        // The localizer hands back the key itself for a resource it does not hold, so that
        // counts as not found here.
        private static string FindColor(string key)
        {
            // A value that is not a string also becomes null through the as cast.
            var data = localizer.GetObject(key) as string;
            return data == key ? null : data;
        }

        private static NSColor ToNSColor(this byte[] bytes)
        {
            // Only RGB (three bytes) or ARGB (four bytes) input is accepted; any other length
            // throws.
            if (bytes.Length != COMPONENT_COUNT_NO_ALPHA && bytes.Length != COMPONENT_COUNT_WITH_ALPHA)
            {
                throw new ArgumentException($"byte array can only contain {COMPONENT_COUNT_NO_ALPHA} or {COMPONENT_COUNT_WITH_ALPHA} elements (RGB/ARGB)");
            }

            // RGB input has no alpha byte, so it defaults to fully opaque.
            byte alpha = 0xFF;
            if (bytes.Length == COMPONENT_COUNT_WITH_ALPHA)
            {
                alpha = bytes[COLOR_ALPHA_INDEX];
            }

            // Four bytes [200, 10, 20, 30] give alpha 200 and RGB 10, 20, 30. Three bytes [10, 20,
            // 30] read indices 0, 1 and 2 after the offset and give the same RGB with alpha 255.
            var r = (bytes.Length == COMPONENT_COUNT_WITH_ALPHA) ? bytes[COLOR_RED_INDEX] : bytes[COLOR_RED_INDEX - ALPHA_OFFSET];
            var g = (bytes.Length == COMPONENT_COUNT_WITH_ALPHA) ? bytes[COLOR_GREEN_INDEX] : bytes[COLOR_GREEN_INDEX - ALPHA_OFFSET];
            var b = (bytes.Length == COMPONENT_COUNT_WITH_ALPHA) ? bytes[COLOR_BLUE_INDEX] : bytes[COLOR_BLUE_INDEX - ALPHA_OFFSET];
            return NSColor.FromRgba(r, g, b, alpha);
        }

        private static nfloat[] ToCGFloatArray(this byte[] bytes)
        {
            var components = new nfloat[bytes.Length];
            for (int index = 0; index < bytes.Length; index++)
            {
                // Float division maps each byte onto 0..1: 255 gives 1.0, 0 gives 0.0, and 51
                // gives 0.2.
                components[index] = (nfloat)(bytes[index] / (float)NATIVE_COLOR_SCALING);
            }
            return components;
        }

        public static NSImage ToNSImage(this IImage image)
        {
            // The CGImage is disposed once the NSImage has been built from it; the NSImage size
            // comes from the source image's width and height.
            using (var cgImage = image.ToCGImage())
            {
                return new NSImage(cgImage, new CGSize(image.Width, image.Height));
            }
        }

        public static CGImage ToCGImage(this IImage image)
        {
            using (var colorspace = CGColorSpace.CreateDeviceRGB())
                using (var provider = new CGDataProvider(image.GetPixelData()))
            {
                // The pixel data is read as 8 bits per component and 32 bits per pixel, with a row
                // stride of width times 4 (a width of 10 gives 40 bytes per row). Alpha is last
                // and not premultiplied, so the bytes are taken as RGBA. The color space and
                // provider are disposed after the image is created.
                return new CGImage(image.Width, image.Height, 8, 4 * 8, image.Width * 4, colorspace, (CGBitmapFlags)((uint)CGImageAlphaInfo.Last), provider, null, true, CGColorRenderingIntent.Default);
            }
        }
    }

    /// <summary>
    /// Theme-dependent icon whose decoded image is converted to a CGImage.
    /// </summary>
    public class ThemedCGImageIcon : ThemedIcon<CGImage>
    {
        public ThemedCGImageIcon(string resourceId)
        : base(resourceId)
        {
        }

        protected override CGImage ConvertImage(IImage image)
            => image.ToCGImage();
    }

    public class UpDownCGImageIcon : UpDownIcon<CGImage>
    {
        public UpDownCGImageIcon(string resourceId)
            : base(resourceId)
        {
        }

        protected override CGImage ConvertImage(IImage image)
            => image.ToCGImage();
    }

    /// <summary>
    /// Maps a resource id to an UpDownCGImageIcon while exposing it under the generic UpDownIcon
    /// type the base provider expects.
    /// </summary>
    public class UpDownIconProvider : ThemedIconProvider<UpDownIcon<CGImage>, CGImage>
    {
        protected override UpDownIcon<CGImage> CreateThemedIcon(string resourceId)
        {
            return new UpDownCGImageIcon(resourceId);
        }
    }

    /// <summary>
    /// Builds a ThemedCGImageIcon for each requested resource id.
    /// </summary>
    public class ThemedCGImageIconProvider : ThemedIconProvider<ThemedCGImageIcon, CGImage>
    {
        protected override ThemedCGImageIcon CreateThemedIcon(string resourceId)
        {
            return new ThemedCGImageIcon(resourceId);
        }
    }


    public class ContextHelpCGImageIcon : Velbebex.Services.Themes.ContextHelpIcon<CGImage>
    {
        public ContextHelpCGImageIcon(string resourceId)
            : base(resourceId)
        {
        }

        protected override CGImage ConvertImage(IImage image)
        {
            return image.ToCGImage();
        }
    }

    /// <summary>
    /// Builds a ContextHelpCGImageIcon for each requested resource id.
    /// </summary>
    public class ContextHelpIconProvider : ThemedIconProvider<ContextHelpCGImageIcon, CGImage>
    {
        protected override ContextHelpCGImageIcon CreateThemedIcon(string resourceId)
        {
            return new ContextHelpCGImageIcon(resourceId);
        }
    }

    public class OptionsPanelTabCGImageIcon : Velbebex.Services.Themes.OptionsPanelTabIcon<CGImage>
    {
        public OptionsPanelTabCGImageIcon(string resourceId)
            : base(resourceId)
        {
        }

        protected override CGImage ConvertImage(IImage image)
        {
            return image.ToCGImage();
        }
    }

    public class TitleBarCGImageIcon : Velbebex.Services.Themes.TitleBarIcon<CGImage>
    {
        public TitleBarCGImageIcon(string resourceId)
            : base(resourceId)
        {
        }

        protected override CGImage ConvertImage(IImage image)
        {
            return image.ToCGImage();
        }
    }

    /// <summary>
    /// Returns the CGImage subclass typed as the base OptionsPanelTabIcon, matching the provider's
    /// generic argument.
    /// </summary>
    public class OptionsPanelTabIconProvider : ThemedIconProvider<Velbebex.Services.Themes.OptionsPanelTabIcon<CGImage>, CGImage>
    {
        protected override Velbebex.Services.Themes.OptionsPanelTabIcon<CGImage> CreateThemedIcon(string resourceId)
        {
            return new OptionsPanelTabCGImageIcon(resourceId);
        }
    }

    /// <summary>
    /// Returns the CGImage subclass typed as the base TitleBarIcon, matching the provider's generic
    /// argument.
    /// </summary>
    public class TitleBarIconProvider : ThemedIconProvider<Velbebex.Services.Themes.TitleBarIcon<CGImage>, CGImage>
    {
        protected override Velbebex.Services.Themes.TitleBarIcon<CGImage> CreateThemedIcon(string resourceId)
        {
            return new TitleBarCGImageIcon(resourceId);
        }
    }
}
