using System;
using System.Reactive.Subjects;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// The current theme. Setting another one tells every subscriber of ThemeChanged.
    /// </summary>
    public partial class Theme
    {
        private static readonly object gate = new object();
        private static readonly Subject<Theme> themeChanged = new Subject<Theme>();
        private static ThemeSetting currentTheme = ThemeSetting.Dark;

        public Theme(ThemeSetting setting)
        {
            Setting = setting;
        }

        public ThemeSetting Setting { get; }

        public static IObservable<Theme> ThemeChanged => themeChanged;

        public static ThemeSetting CurrentTheme
        {
            get { lock (gate) return currentTheme; }
            set
            {
                lock (gate)
                {
                    if (currentTheme == value)
                        return;
                    currentTheme = value;
                }
                themeChanged.OnNext(new Theme(value));
            }
        }

        public override string ToString() => Setting.ToString();
    }
}
