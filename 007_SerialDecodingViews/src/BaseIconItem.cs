/*
 * Declares a themed button whose icon comes from a ThemedIconBaseProvider with an empty icon name
 * and zero size, so icon images are rendered with the provider's own tint.
 */
namespace SerialDecodingViews
{
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using CoreGraphics;
    using Foundation;
    using Velbebex.MVVM;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Collections.Immutable;
    using Velbebex.Services.Themes;
    using AppKit;
    using CoreAnimation;

    public class BaseIconItem : ThemedButton3
    {
        public BaseIconItem() : base(new ThemedIconBaseProvider("", 0, 0))
        {
        }
    }
}
