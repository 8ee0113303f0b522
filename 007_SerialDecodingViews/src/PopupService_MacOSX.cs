/*
 * Supplies popup sizes for a Cocoa popup service and provides a view that reports its width
 * changes. PopupSizeValue holds a fixed width and height, either given directly or taken from the
 * fitting size of a popup window's body view. PopupView keeps a lock-free handler list and, on
 * each frame resize while not suspended, passes handlers the width change before applying the new
 * size.
 */
using System;
using System.Threading;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.PopupService;

namespace SerialDecodingViews
{
    public class PopupSizeValue : IPopupSize
    {
        readonly int width;
        readonly int height;

        public int Width
        {
            get { return this.width; }
        }

        public int Height
        {
            get { return this.height; }
        }
        public PopupSizeValue(int w, int h)
        {
            this.width = w;
            this.height = h;       
        }

        public PopupSizeValue(PopupWindow window)
        {
            // The fitting size is truncated to int, so a width of 120.7 becomes 120.
            this.width = (int)(window.Body as NSView).FittingSize.Width;
            this.height = (int)(window.Body as NSView).FittingSize.Height;
        }
    }

    sealed class PopupView : NSView
    {
        bool closingPopup = false;
        Action<int, int> m_FrameSizeAct;

        /// <summary>
        /// While true, frame resizes still apply but handlers are not notified.
        /// </summary>
        public bool IsSuspended
        {
            get { return this.closingPopup; }
            set { this.closingPopup = value; }
        }

        public event Action<int, int> SizeChanged
        {
            add
            {
                Action<int, int> current = this.m_FrameSizeAct;
                Action<int, int> previous;
                // Retries until no other thread replaced the handler list in between, so
                // concurrent subscribes don't lose handlers.
                do
                {
                    previous = current;
                    Action<int, int> combined = (Action<int, int>)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.m_FrameSizeAct, combined, previous);
                } while (current != previous);
            }
            remove
            {
                Action<int, int> current = this.m_FrameSizeAct;
                Action<int, int> previous;
                do
                {
                    previous = current;
                    Action<int, int> reduced = (Action<int, int>)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.m_FrameSizeAct, reduced, previous);
                } while (current != previous);
            }
        }

        public override void SetFrameSize(CGSize newSize)
        {
            // A local copy keeps a concurrent remove from clearing the handler between the null
            // check and the call.
            Action<int, int> handler = m_FrameSizeAct;
            if (IsSuspended == false && (handler != null))
            {
                // Passes old width minus new width, e.g. 300 to 250 gives 50, with zero height
                // change.
                handler((int)(this.Frame.Width - newSize.Width), 0);
            };
            // The base call comes after the handler so that Frame still holds the old width when
            // the change is computed.
            base.SetFrameSize(newSize);
        }

    }

}
