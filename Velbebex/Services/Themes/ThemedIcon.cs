using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// An icon named by its resource id, rendered for each state and tint once and kept until the
    /// theme changes. The icon art did not come with the code, so every rendering is a blank image
    /// of the size the id names ("..._16x16"), or 16 by 16.
    /// </summary>
    public abstract class ThemedIcon<T>
    {
        private const int DefaultSide = 16;
        private static readonly Regex SizeSuffix = new Regex(@"(\d+)x(\d+)$");
        private readonly Dictionary<(ThemeSetting, ThemedIconState, Color?), T> renderings = new Dictionary<(ThemeSetting, ThemedIconState, Color?), T>();

        protected ThemedIcon(string resourceId)
        {
            ResourceId = resourceId;
        }

        public string ResourceId { get; }

        public T GetImage(ThemedIconState state, Color? tint)
        {
            var key = (Theme.CurrentTheme, state, tint);
            lock (renderings)
            {
                if (!renderings.TryGetValue(key, out var image))
                {
                    image = ConvertImage(LoadImage());
                    renderings[key] = image;
                }
                return image;
            }
        }

        protected abstract T ConvertImage(IImage image);

        private IImage LoadImage()
        {
            var match = SizeSuffix.Match(ResourceId ?? "");
            return match.Success
                ? new BlankImage(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value))
                : new BlankImage(DefaultSide, DefaultSide);
        }
    }
}
