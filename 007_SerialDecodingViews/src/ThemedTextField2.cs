/*
 * Shows text in a borderless text field that is not editable. Its text and background colours come
 * from two separate theme entries and are reapplied when the app theme changes. Both theme
 * properties and the theme-change handler go through SetupColours. Gaining focus and releasing a
 * key are exposed as events whose accessors update the delegate fields without locks. Key releases
 * stop at this control instead of going to the base class. Disposing ends the theme subscription.
 */
using System;
 using System.Threading;
 using AppKit;
 using Foundation;
 using Velbebex.MVVM.IoC;
 using Velbebex.Services.Themes;

 namespace SerialDecodingViews
  {
      public class ThemedTextField2 : NSTextField
      {
          private readonly IDisposable m_themeChangedSubscription;
          private EventHandler m_becomeFirstResponder;
          private EventHandler<NSKey> m_KeyUp;
          private ThemeArgs m_textTheme;
          private NSColor m_backgroundNSColor;
          private ThemeArgs m_backgroundTheme;
          private NSColor m_textNSColor;

          public ThemedTextField2()
          {
              m_textTheme = ThemeArgs.TextField_AlternativeForeground;
              m_backgroundTheme = ThemeArgs.TextField_AlternativeBackground;

              // Editable is a public property, so callers can turn editing back on after
              // construction.
              Editable = false;

              Bordered = false;
              Font = AppFonts.SystemFont;

              SetupColours();

              // No ObserveOn here, so notifications arrive on whatever thread raises them.
              // OnThemeChanged moves the work to the main thread itself.
              m_themeChangedSubscription = Theme.ThemeChanged.Subscribe(OnThemeChanged);
          }

          public event EventHandler FocusReceived
          {
              add
              {
                  EventHandler eventHandler = m_becomeFirstResponder;
                  EventHandler comparand;
                  // Compare-and-swap loop: the combined delegate is stored only if the field
                  // hasn't changed since it was read. Otherwise it retries with the newer value,
                  // so concurrent subscriptions are not lost.
                  do
                  {
                      comparand = eventHandler;
                      eventHandler = Interlocked.CompareExchange(ref m_becomeFirstResponder, comparand + value, comparand);
                  }
                  while (eventHandler != comparand);
              }
              remove
              {
                  EventHandler eventHandler = m_becomeFirstResponder;
                  EventHandler comparand;
                  do
                  {
                      comparand = eventHandler;
                      // Removing the last handler leaves null, which BecomeFirstResponder's
                      // null-conditional call skips.
                      eventHandler = Interlocked.CompareExchange(ref m_becomeFirstResponder, comparand - value, comparand);
                  }
                  while (eventHandler != comparand);
              }
          }

          public event EventHandler<NSKey> KeyReleased
          {
              add
              {
                  EventHandler<NSKey> eventHandler = m_KeyUp;
                  EventHandler<NSKey> comparand;
                  // Same retry pattern as FocusReceived, applied to the key-up delegate.
                  do
                  {
                      comparand = eventHandler;
                      eventHandler = Interlocked.CompareExchange(ref m_KeyUp, comparand + value, comparand);
                  }
                  while (eventHandler != comparand);
              }
              remove
              {
                  EventHandler<NSKey> eventHandler = m_KeyUp;
                  EventHandler<NSKey> comparand;
                  do
                  {
                      comparand = eventHandler;
                      eventHandler = Interlocked.CompareExchange(ref m_KeyUp, comparand - value, comparand);
                  }
                  while (eventHandler != comparand);
              }
          }

          public ThemeArgs TextTheme
          {
              get => m_textTheme;
              set
              {
                  m_textTheme = value;
                  SetupColours();
              }
          }

          public ThemeArgs BackgroundTheme
          {
              get => m_backgroundTheme;
              set
              {
                  m_backgroundTheme = value;
                  SetupColours();
              }
          }

          public override void KeyUp(NSEvent theEvent)
          {
              var handler = m_KeyUp;
              // Neither branch calls base.KeyUp, so the release is handled only by subscribers, or
              // dropped when there are none.
              if (handler is null)
                  return;

              // The raw KeyCode from the event is cast straight to NSKey.
              handler(this, (NSKey) theEvent.KeyCode);
          }

          public override bool BecomeFirstResponder()
          {
              var handler = m_becomeFirstResponder;
              // Raised before the base decides, so subscribers are told of focus even when the
              // base returns false.
              handler?.Invoke(this, EventArgs.Empty);
              return base.BecomeFirstResponder();
          }

          private void SetupColours()
          {
              // Text and background are converted independently, yet either property setter redoes
              // both.
              m_textNSColor = ThemeColorExtensions.ToNSColor(m_textTheme);
              TextColor = m_textNSColor;

              m_backgroundNSColor = ThemeColorExtensions.ToNSColor(m_backgroundTheme);
              BackgroundColor = m_backgroundNSColor;
          }

          protected override void Dispose(bool disposing)
          {
              // Skipped on finalization, and when the subscription was never created.
              if (disposing && m_themeChangedSubscription != null)
              {
                  m_themeChangedSubscription.Dispose();
              }

              base.Dispose(disposing);
          }

          private void OnThemeChanged(Theme th)
          {
              // The synchronizer is resolved on every notification. InvokeOnMainThread then runs
              // SetupColours on the main thread, because ThemeChanged is observed without a
              // scheduler.
              var sync = VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer>();
              sync.InvokeOnMainThread(SetupColours);
          }
      }
  }
