/*
 * A button built on an empty placeholder icon whose constructor applies five theme settings, each
 * fetched from ConstantTable by index and cast to ThemeArgs.
 */
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    public class ThemedControl : ThemedButton3
    {
        public ThemedControl() : base(new PlainIconImage("", 0, 0))
        {
            BackgroundTheme = (ThemeArgs)ConstantTable.a(62);
            HighlightedTextTheme = (ThemeArgs)ConstantTable.a(67);
            HighlightedBackgroundTheme = (ThemeArgs)ConstantTable.a(68);
            TextTheme = (ThemeArgs)ConstantTable.a(61);
            DisabledBackgroundTheme = (ThemeArgs)ConstantTable.a(66);
        }
    }
}
