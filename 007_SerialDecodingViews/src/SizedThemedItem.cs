/*
 * Button whose icon comes from a ColoredIconProvider built from the theme name and sizes given,
 * shown untinted, with no title and square corners.
 */
namespace SerialDecodingViews
{
    using CoreGraphics;
    using Foundation;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.Services.Themes;
    using System.Reactive;
    using System.Reactive.Linq;

    public class SizedThemedItem : ThemedButton3
    {
        public SizedThemedItem(string theme, int xx, int yy): base(new ColoredIconProvider(theme, xx, yy))
        {
            this.Title = "";
            this.RoundedCornerRadius = 0;
        }

       
    }

}
