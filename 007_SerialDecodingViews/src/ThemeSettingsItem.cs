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
            // Five theme slots are set in the constructor so the button is already themed before
            // the base ever draws it.
            ShadowThemeProperty = (ThemeArgs)ConstantTable.GetInt32(62);
            IconTheme = (ThemeArgs)ConstantTable.GetInt32(61);
            DisabledTheme = (ThemeArgs)ConstantTable.GetInt32(67);
            AccentTheme = (ThemeArgs)ConstantTable.GetInt32(68);
            SecondaryTheme = (ThemeArgs)ConstantTable.GetInt32(66);
        }
    }
}
