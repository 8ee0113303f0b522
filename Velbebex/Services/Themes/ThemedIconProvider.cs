using System.Collections.Generic;
using Velbebex.Common.Types.Drawing;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// Makes one icon per resource id and hands out its renderings.
    /// </summary>
    public abstract class ThemedIconProvider<TIcon, TImage> where TIcon : ThemedIcon<TImage>
    {
        private readonly Dictionary<string, TIcon> icons = new Dictionary<string, TIcon>();

        public TImage GetImage(string resourceId, ThemedIconState state, Color? tint)
        {
            return GetIcon(resourceId).GetImage(state, tint);
        }

        private TIcon GetIcon(string resourceId)
        {
            lock (icons)
            {
                if (!icons.TryGetValue(resourceId, out var icon))
                {
                    icon = CreateThemedIcon(resourceId);
                    icons[resourceId] = icon;
                }
                return icon;
            }
        }

        protected abstract TIcon CreateThemedIcon(string resourceId);
    }
}
