/*
 * Shows two buttons side by side; clicking the left one calls DebugExceptionThrower.ThrowOnMain
 * and clicking the right one calls ThrowOnBackground. The constructor creates both InfoButtonView
 * instances, adds them as subviews, lays them out with constraints and then subscribes the click
 * handlers. Dispose undoes this in reverse: it unsubscribes each handler before disposing its
 * button.
 */
using CoreGraphics;
using Foundation;
using AppKit;
using System;

namespace SerialDecodingViews
{
    public class CrashToolbarView : NSView
    {
        InfoButtonView crashOnMainThreadButton, crashOnBackgroundThreadButton;

        public CrashToolbarView()
        {
            crashOnMainThreadButton = new InfoButtonView("Toolbars.CrashMainThread.Label", "Toolbars.CrashMainThread.Image", "IconsImages.BetaIcon_216x88", 57, 21);

            AddSubview(crashOnMainThreadButton);

            crashOnBackgroundThreadButton = new InfoButtonView("Toolbars.CrashBackgroundThread.Label", "Toolbars.CrashBackgroundThread.Image", "IconsImages.BetaIcon_216x88", 57, 21);

            AddSubview(crashOnBackgroundThreadButton);

            // Turned off on this view itself so that its position and size come from constraints
            // set by the containing view.
            TranslatesAutoresizingMaskIntoConstraints = false;

            // Both buttons fill the full height; the second starts exactly where the first ends,
            // with no gap, and reaches the right edge. No width is set here, so the widths come
            // from the buttons themselves.
            AddConstraints(
                     NSLayoutConstraint.Create(crashOnMainThreadButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                     NSLayoutConstraint.Create(crashOnMainThreadButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                     NSLayoutConstraint.Create(crashOnMainThreadButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                     NSLayoutConstraint.Create(crashOnBackgroundThreadButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                     NSLayoutConstraint.Create(crashOnBackgroundThreadButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                     NSLayoutConstraint.Create(crashOnBackgroundThreadButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, crashOnMainThreadButton, NSLayoutAttribute.Right, 1, 0),
                     NSLayoutConstraint.Create(crashOnBackgroundThreadButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
                     );

            crashOnMainThreadButton.Clicked += OnCrashOnMainThread;
            crashOnBackgroundThreadButton.Clicked += OnCrashOnBackgroundThread;
        }

        /// <summary>
        /// The sender and event arguments are ignored; the click only starts the call.
        /// </summary>
        private void OnCrashOnMainThread(object sender, EventArgs e)
        {
            Velbebex.Services.DebugExceptionThrower.ThrowOnMain();
        }

        private void OnCrashOnBackgroundThread(object sender, EventArgs e)
        {
            Velbebex.Services.DebugExceptionThrower.ThrowOnBackground();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each handler is removed before its button is disposed, so the disposed button
                // keeps no reference back to this view.
                crashOnMainThreadButton.Clicked -= OnCrashOnMainThread;
                crashOnMainThreadButton.Dispose();
                crashOnBackgroundThreadButton.Clicked -= OnCrashOnBackgroundThread;
                crashOnBackgroundThreadButton.Dispose();

            }
            base.Dispose(disposing);
        }
    }
}
