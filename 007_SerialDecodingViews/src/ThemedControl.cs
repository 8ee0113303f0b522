using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    /// <summary>
    /// Icon button with an empty placeholder icon and five theme slots filled from ConstantTable at
    /// construction.
    /// </summary>
    public class ThemedControl : ThemedButton3
    {
        public ThemedControl() : base(new PlainIconImage("", 0, 0))
        {
            ShadowThemeProperty = (ThemeArgs)ConstantTable.a(62);
            DisabledTheme = (ThemeArgs)ConstantTable.a(67);
            AccentTheme = (ThemeArgs)ConstantTable.a(68);
            IconTheme = (ThemeArgs)ConstantTable.a(61);
            SecondaryTheme = (ThemeArgs)ConstantTable.a(66);
        }
    }
}
