/*
 * Gives a scroll view a background colour taken from a theme entry and replaces both scrollers
 * with ThemedScroller instances. The colour is updated whenever the app theme changes. Setting
 * Theme and receiving a theme notification both go through SetupColours, which converts the
 * current entry to an NSColor and assigns it. Frame-size changes and vertical wheel deltas reach
 * subscribers before the base class handles them. Disposing ends the theme subscription.
 */
using System;
 using System.Reactive.Linq;
 using System.Threading;
 using AppKit;
 using CoreGraphics;
 using Foundation;
 using Velbebex.MVVM.IoC;
 using Velbebex.Services.Themes;

 namespace SerialDecodingViews
 {
     public class ThemedScrollView : NSScrollView
     {
         private readonly IDisposable m_themeChangedSubscription;

         private ThemeArgs        m_background;
         private NSColor          m_NSColour;
         private Action<CGSize>   m_resizeEvent;
         public  Action<float>    ScrollDelta;

         public ThemedScrollView()
         {
             // The default entry must be set before SetupColours runs, so the first conversion has
             // a value to work from.
             m_background = ThemeArgs.Grid_Background;

             SetupColours();

             var sync = VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer>();

             VerticalScroller   = new ThemedScroller();
             HorizontalScroller = new ThemedScroller();

             // ObserveOn moves theme notifications onto the synchronizer's MainScheduler, so
             // OnThemeChanged sets BackgroundColor there whatever thread raises ThemeChanged. The
             // subscription is kept so Dispose can end it.
             m_themeChangedSubscription = Velbebex.Services.Themes.Theme.ThemeChanged.ObserveOn(sync.MainScheduler).Subscribe(OnThemeChanged);
         }

         public ThemeArgs Theme
         {
             get => m_background;
             set
             {
                 m_background = value;
                 SetupColours();
             }
         }

         public event Action<CGSize> FrameSizeChanged
         {
             add
             {
                 Action<CGSize> action = m_resizeEvent;
                 Action<CGSize> comparand;
                 // Lock-free add: combine with the delegate just read, and store the result only
                 // if the field still holds that delegate. Otherwise retry with the newer one, so
                 // adds made at the same time from other threads are not lost. Adding to null
                 // yields just value.
                 do
                 {
                     comparand = action;
                     action = Interlocked.CompareExchange(ref m_resizeEvent, comparand + value, comparand);
                 }
                 while (action != comparand);
             }
             remove
             {
                 Action<CGSize> action = m_resizeEvent;
                 Action<CGSize> comparand;
                 do
                 {
                     comparand = action;
                     // Removing the last handler leaves null, which SetFrameSize's
                     // null-conditional call skips.
                     action = Interlocked.CompareExchange(ref m_resizeEvent, comparand - value, comparand);
                 }
                 while (action != comparand);
             }
         }

         public override void SetFrameSize(CGSize newSize)
         {
             // Copying into a local means a removal on another thread can't null the field between
             // the check and the call. Handlers see the new size before the base applies it.
             var handler = m_resizeEvent;
             handler?.Invoke(newSize);

             base.SetFrameSize(newSize);
         }

         public override void ScrollWheel(NSEvent theEvent)
         {
             var handler = ScrollDelta;
             // Only the vertical delta is forwarded, narrowed to float, and before the base
             // scrolls.
             handler?.Invoke((float) theEvent.ScrollingDeltaY);

             base.ScrollWheel(theEvent);
         }

         private void SetupColours()
         {
             m_NSColour = ThemeColorExtensions.ToNSColor(m_background);

             BackgroundColor = m_NSColour;
         }

         protected override void Dispose(bool disposing)
         {
             // The subscription is released only on explicit disposal, not on finalization.
             if (disposing)
             {
                 m_themeChangedSubscription?.Dispose();
             }

             base.Dispose(disposing);
         }

         private void OnThemeChanged(Velbebex.Services.Themes.Theme th)
         {
             SetupColours();
         }
     }
 }
