using System;
using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    /// <summary>
    /// A custom NSView implementation for capturing when SetFrameSize is overriden.
    /// </summary>
    internal sealed class FrameSizeNotifier : AppKit.NSView
    {
        private Action frameSizeChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        public FrameSizeNotifier(Action onFrameSizeChanged)
        {
            frameSizeChanged = onFrameSizeChanged;
        }

        /// <summary>
        /// Override
        /// </summary>
        public override void SetFrameSize(CGSize newSize)
        {
            // The base call runs first so the callback already sees the new frame size.
            base.SetFrameSize(newSize);

            // The action is copied to a local and checked, so a null callback simply skips
            // notification.
            Action handler = frameSizeChanged;
            if (null == handler)
            {
                return;
            }

            handler();
        }
    }
}
