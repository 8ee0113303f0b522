/*
 * Stack view that paints its layer background and border from theme colors and repaints when the
 * theme changes. Colors are resolved from the stored ThemeArgs on the calling thread, then applied
 * on the main thread. Each of the two is painted only while its flag is on: setting a theme turns
 * its flag on, and the flag properties toggle it.
 */
using System;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    public class ThemedStackView : NSStackView
    {
        private readonly System.IDisposable themeSubscription;
        private readonly ISynchronizer synchronizer;

        /// <summary>
        /// Gates whether ApplyColors writes the background color, and backs DrawsBackground.
        /// </summary>
        private bool selected;

        private CGColor backgroundColor;

        private ThemeArgs backgroundTheme;

        private CGColor borderColor;

        private ThemeArgs borderTheme;

        /// <summary>
        /// Gates whether ApplyColors writes the border color, and backs DrawsBorder.
        /// </summary>
        private bool highlighted;

        public ThemedStackView()
        {
            synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
            backgroundColor = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.a(10)).CGColor;
            backgroundTheme = (ThemeArgs)ConstantTable.a(10);
            borderColor = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.a(2)).CGColor;
            borderTheme = (ThemeArgs)ConstantTable.a(2);
            WantsLayer = true;
            // The constructor applies no colors, so nothing is painted until the first theme event
            // or until a setter calls OnThemeChanged.
            themeSubscription = Theme.ThemeChanged.Subscribe(OnThemeChanged);
        }

        public override bool IsFlipped => true;

        public nfloat BorderWidth
        {
            set
            {
                Layer.BorderWidth = value;
            }
            get
            {
                return Layer.BorderWidth;
            }
        }

        public bool DrawsBackground
        {
            set
            {
                // Turning the flag off leaves the last background on the layer, because
                // ApplyColors only writes colors and never clears them.
                selected = value;
                OnThemeChanged(null);
            }
            get
            {
                return selected;
            }
        }

        public ThemeArgs BackgroundTheme
        {
            set
            {
                backgroundTheme = value;
                selected = true;
                OnThemeChanged(null);
            }
            get
            {
                return backgroundTheme;
            }
        }

        /// <summary>
        /// The argument is ignored, and the setters pass null just to reuse this
        /// recompute-and-apply path.
        /// </summary>
        protected void OnThemeChanged(Theme big)
        {
            backgroundColor = ThemeColorExtensions.ToNSColor(backgroundTheme).CGColor;
            borderColor = ThemeColorExtensions.ToNSColor(borderTheme).CGColor;
            // ApplyColors runs on the main thread through the synchronizer, whichever thread
            // raised the theme event.
            synchronizer.InvokeOnMainThread(ApplyColors);
        }

        public ThemeArgs BorderTheme
        {
            set
            {
                borderTheme = value;
                highlighted = true;
                OnThemeChanged(null);
            }
            get
            {
                return borderTheme;
            }
        }

        public bool DrawsBorder
        {
            set
            {
                highlighted = value;
                OnThemeChanged(null);
            }
            get
            {
                return highlighted;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                themeSubscription?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void ApplyColors()
        {
            // With no layer yet, the colors stay unapplied until the next call.
            if (Layer == null)
            {
                return;
            }
            if (selected)
            {
                Layer.BackgroundColor = backgroundColor;
            }
            if (highlighted)
            {
                Layer.BorderColor = borderColor;
            }
        }
    }
}
