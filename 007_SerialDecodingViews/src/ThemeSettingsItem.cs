/*
 * Settings button with an empty, zero-sized plain icon whose background and text colours are theme
 * slots read from the constant table.
 */
namespace SerialDecodingViews
{
    using CoreGraphics;

    using Foundation;

    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.Services.Themes;


    public class ThemeSettingsItem : ThemedButton3
    {
        public ThemeSettingsItem(): base(new PlainIconImage("", 0, 0))
        {
            // Each table value is cast to ThemeArgs to pick the colour slot for one button state.
            BackgroundTheme = (ThemeArgs)ConstantTable.GetInt32(62);
            TextTheme = (ThemeArgs)ConstantTable.GetInt32(61);
            HighlightedTextTheme = (ThemeArgs)ConstantTable.GetInt32(67);
            HighlightedBackgroundTheme = (ThemeArgs)ConstantTable.GetInt32(68);
            DisabledBackgroundTheme = (ThemeArgs)ConstantTable.GetInt32(66);
        }
    }
}
