using System;
using System.Reactive.Disposables;
using System.Timers;
using AppKit;
using CoreGraphics;
using Velbebex.Interfaces;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Interfaces;
using Velbebex.Services.Themes;
using Velbebex.Services.Viewports;

namespace SerialDecodingViews
{
    /// <summary>
    /// Displays fullscreen-related information and actions.
    /// </summary>
    public class FullscreenHintView : NSView
    {
        private const ThemeArgs TitleTextFontColor = ThemeArgs.FONT_HEADING;
        private const ThemeArgs BodyTextFontColor = ThemeArgs.FONT_NORMAL;

        private const string ExitFullscreenShortcutText = "Ctrl + F";

        private readonly CompositeDisposable _disposables;
        private readonly ISynchronizer _synchronizer;
        private readonly IFullscreenModeService _fullscreenModeService;
        private readonly NSFont _exitFullscreenShortcutFont;
        private readonly Timer _showDelayTimer;

        private ThemedTextField2 _exitFullscreenLabel;
        private ThemedTextField2 _exitFullscreenPromptLabel;
        private ThemedLabel _exitFullscreenShortcutLabel;

        private ThemedButton3 _fullscreenIconButton;

        private NSStackView _primaryLayoutStack;

        private NSView _pressEnterMessageCover;

        private bool _isMouseEntered;
        private NSLayoutConstraint _heightConstraint;
        private Func<bool> _visibilityCondition;

        /// <summary>
        /// Gets or sets the condition under which the content may be hidden.
        /// </summary>
        public Func<bool> VisibilityCondition { get => _visibilityCondition; set => _visibilityCondition = value; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FullscreenHintView"/> class.
        /// </summary>
        public FullscreenHintView()
        {
            _disposables = new CompositeDisposable();
            _synchronizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
            _fullscreenModeService = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IFullscreenModeService>("VelbebexIoC.DefaultInstanceName");
            _exitFullscreenShortcutFont = NSFont.SystemFontOfSize(ConstantTable.a(24));
            // AutoReset is false so each Start gives one collapse; HideContent restarts it only
            // when it is not already running, so repeated calls never push the collapse further
            // out.
            _showDelayTimer = new Timer(ConstantTable.d(36))
            {
                AutoReset = false,
            };
            // Elapsed is raised on a thread-pool thread, not the main thread, which is why
            // ApplyVisibility marshals the height change through the synchronizer.
            _showDelayTimer.Elapsed += OnShowDelayTimerElapsed;

            CreateViews();
            CreateConstraints();
            LocalizeViews();
            // The view is built expanded at full height, and this starts the delay, so the hint is
            // shown once and then collapses by itself.
            HideContent();

            // The subscription is kept in the composite so Dispose ends it; the view would
            // otherwise keep receiving theme changes after being released.
            _disposables.Add(Theme.ThemeChanged.Subscribe(OnThemeChange));
            // The timer is disposed through the composite along with everything else, after
            // Dispose has detached the Elapsed handler.
            _disposables.Add(_showDelayTimer);
        }

        /// <summary>
        /// Fired when the encapsulated timer elapses - stops the timer and collapses the content.
        /// </summary>
        /// <param name="sender">An <see cref="object"/> which represents the source of the event.</param>
        /// <param name="elapsedEventArgs">A <see cref="ElapsedEventArgs"/> instance containing the event data.</param>
        private void OnShowDelayTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Stop also sets Enabled to false, so a later HideContent can start a fresh delay.
            _showDelayTimer.Stop();
            ApplyVisibility(false);
        }

        /// <summary>
        /// Updates the visibility of the content.
        /// </summary>
        public void RefreshVisibility()
        {
            // Collapse is only scheduled while the pointer is outside the view. A null condition
            // counts as true, so without a condition the view always collapses once the pointer
            // leaves.
            if (!_isMouseEntered && (VisibilityCondition == null || VisibilityCondition()))
            {
                HideContent();
            }
        }

        /// <summary>
        /// Starts the delay after which the content is collapsed.
        /// </summary>
        private void HideContent()
        {
            // Checking Enabled keeps a running delay as it is, so the collapse time stays measured
            // from the first request rather than the latest one.
            if (!_showDelayTimer.Enabled)
            {
                _showDelayTimer.Start();
            }
        }

        /// <summary>
        /// Updates the height of the content on the main thread.
        /// </summary>
        /// <param name="isVisible">If set to <c>true</c>, expand; otherwise collapse.</param>
        public void ApplyVisibility(bool isVisible)
        {
            // Layout constraints may only be changed on the main thread, and this is reached from
            // the timer thread as well as from mouse events.
            _synchronizer.InvokeOnMainThread(() =>
            {
                // Zero collapses the view completely; the stack is pinned to all four edges, so it
                // shrinks with it.
                _heightConstraint.Constant = isVisible ? ConstantTable.a(73) : 0;
            });
        }

        /// <summary>
        /// Localizes the child views.
        /// </summary>
        private void LocalizeViews()
        {
            // Each Localize result is kept so Dispose can drop the localization binding along with
            // the label.
            _disposables.Add(_exitFullscreenLabel.Localize("CommonTerms.Press"));
            _disposables.Add(_exitFullscreenPromptLabel.Localize("Viewports.ToExitFullScreenPromptSuffix"));
        }

        /// <summary>
        /// Called when the theme changes.
        /// </summary>
        /// <param name="theme">The new theme.</param>
        private void OnThemeChange(Theme theme)
        {
            // ThemeChanged may be raised off the main thread, and layers and text fields must be
            // changed on it.
            _synchronizer.InvokeOnMainThread(() =>
            {
                // Update our colors
                Layer.BackgroundColor = ThemeColorExtensions.ToCGColor(BodyTextFontColor);
                // The labels are given the theme value again so they take on the new theme's
                // colour.
                _exitFullscreenLabel.TextTheme = TitleTextFontColor;
                _exitFullscreenPromptLabel.TextTheme = TitleTextFontColor;
            });
        }

        /// <summary>
        /// Fired when the fullscreen button is pressed - exits full screen.
        /// </summary>
        /// <param name="sender">An <see cref="object"/> which represents the source of the event.</param>
        /// <param name="eventArgs">A <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnFullscreenIconButtonPressed(object sender, EventArgs eventArgs)
        {
            // The button does the same thing as the shortcut shown in the text.
            _fullscreenModeService.ExitFullscreen();
        }

        /// <summary>
        /// Called when the mouse enters the content of this view.
        /// </summary>
        /// <param name="theEvent">The <see cref="NSEvent"/> that holds the event.</param>
        public override void MouseEntered(NSEvent theEvent)
        {
            // Set before the timer is stopped so that a RefreshVisibility running now cannot
            // schedule another collapse while the pointer is over the view.
            _isMouseEntered = true;
            // Cancels a pending collapse so that moving the pointer in during the delay keeps the
            // view expanded.
            _showDelayTimer.Stop();
            ApplyVisibility(true);
            base.MouseEntered(theEvent);
        }

        /// <summary>
        /// Called when the mouse exits the content of this view.
        /// </summary>
        /// <param name="theEvent">The <see cref="NSEvent"/> that holds the event.</param>
        public override void MouseExited(NSEvent theEvent)
        {
            // Acts only when an entry was recorded, so an exit with no matching entry does not
            // start a collapse.
            if (_isMouseEntered)
            {
                _isMouseEntered = false;
                // Leaving starts the collapse delay rather than collapsing at once; a quick return
                // cancels it in MouseEntered.
                RefreshVisibility();
            }

            base.MouseExited(theEvent);
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="FullscreenHintView"/> is reclaimed by garbage collection.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detached first so that a timer event already queued cannot reach a view being
                // torn down.
                _showDelayTimer.Elapsed -= OnShowDelayTimerElapsed;
                // Disposes the child views, the timer, the theme subscription, the localization
                // bindings and the button's click handler in one place.
                _disposables?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the child views.
        /// </summary>
        private void CreateViews()
        {
            // The view is sized only by constraints, including the height constraint used to
            // collapse it.
            TranslatesAutoresizingMaskIntoConstraints = false;

            // Create our tracking area
            var tacking = new NSTrackingArea(new CGRect(0f, 0f, Frame.Width, Frame.Height), NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.InVisibleRect | NSTrackingAreaOptions.ActiveAlways, this, null);
            // InVisibleRect makes the tracking area follow the visible bounds, so the frame given
            // here, taken before any layout, does not limit it. ActiveAlways keeps entry and exit
            // events coming even when the window is not key.
            AddTrackingArea(tacking);

            // Wrap our content in a horizontal stack view
            _primaryLayoutStack = new NSStackView
            {
                Orientation = NSUserInterfaceLayoutOrientation.Horizontal,
                Distribution = NSStackViewDistribution.Fill,
                Spacing = 0f,
                Alignment = NSLayoutAttribute.Top,

                TranslatesAutoresizingMaskIntoConstraints = false,
                DetachesHiddenViews = false,
                WantsLayer = true,
            };
            // WantsLayer is set in the initializer, so Layer already exists here.
            _primaryLayoutStack.Layer.Opacity = ConstantTable.c(34);
            _primaryLayoutStack.Layer.Opaque = true;
            _primaryLayoutStack.Layer.BackgroundColor = ThemeColorExtensions.ToCGColorFromNSColor(NSColor.Clear);
            AddSubview(_primaryLayoutStack);

            // Create our informational labels
            _exitFullscreenLabel = CreateExitFullscreenLabel();
            // Both text fields come from the same factory, so they share the font and the title
            // colour.
            _exitFullscreenPromptLabel = CreateExitFullscreenLabel();

            // Create our fullscreen button
            _fullscreenIconButton = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = string.Empty,
                BorderWidth = 0f,
                ImageSize = new CGSize(ConstantTable.c(63), ConstantTable.c(63)),
                ImagePosition = NSCellImagePosition.ImageOnly,
                IconName = "IconsImages.Mismatch_DeviceMismatchCross_alpha_216x216",
                BackgroundTheme = ThemeArgs.BACKGROUND_BUTTONS,
                HighlightedBackgroundTheme = ThemeArgs.BACKGROUND_BUTTONS,
                HighlightedIconState = ThemedIconState.Normal,
            };
            // The button's Layer is used directly here, so ThemedButton3 must already have a layer
            // at this point.
            _fullscreenIconButton.Layer.Opacity = ConstantTable.c(34);
            _fullscreenIconButton.Clicked += OnFullscreenIconButtonPressed;

            // The click handler is removed through the composite, so it is detached whenever the
            // view is disposed.
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(() =>
            {
                _fullscreenIconButton.Clicked -= OnFullscreenIconButtonPressed;
            }));

            // Create our shortcut label
            _exitFullscreenShortcutLabel = new ThemedLabel(ExitFullscreenShortcutText)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            // Create our message cover
            _pressEnterMessageCover = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                WantsLayer = true,
            };
            // The cover is drawn with the same theme colour as the view's background, but is
            // partly transparent.
            _pressEnterMessageCover.Layer.BackgroundColor = ThemeColorExtensions.ToCGColor(BodyTextFontColor);
            // Opaque is false so the layers behind show through the partly transparent cover.
            _pressEnterMessageCover.Layer.Opacity = ConstantTable.c(22);
            _pressEnterMessageCover.Layer.Opaque = false;

            // The stack view is not in the composite; it goes away with the view hierarchy.
            _disposables.Add(_exitFullscreenLabel);
            _disposables.Add(_exitFullscreenShortcutLabel);
            _disposables.Add(_exitFullscreenPromptLabel);
            _disposables.Add(_fullscreenIconButton);

            // Added first, so it sits at the bottom of the stack's subviews and the labels and
            // button draw on top of it. AddSubview, not AddArrangedSubview, is used so that the
            // explicit constraints below place each child instead of the stack's own arrangement.
            _primaryLayoutStack.AddSubview(_pressEnterMessageCover);
            _primaryLayoutStack.AddSubview(_exitFullscreenLabel);
            _primaryLayoutStack.AddSubview(_exitFullscreenShortcutLabel);
            _primaryLayoutStack.AddSubview(_exitFullscreenPromptLabel);
            _primaryLayoutStack.AddSubview(_fullscreenIconButton);
        }

        /// <summary>
        /// Lays out this view and its child views.
        /// </summary>
        private void CreateConstraints()
        {
            // Kept in a field because ApplyVisibility changes its Constant. Its first value
            // matches the expanded height used there, so the view starts expanded.
            _heightConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ConstantTable.a(73));

            // Pin our stack view to the edges of this view.
            AddConstraints(new[]
            {
                _heightConstraint,
                NSLayoutConstraint.Create(_primaryLayoutStack, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(_primaryLayoutStack, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
                NSLayoutConstraint.Create(_primaryLayoutStack, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(_primaryLayoutStack, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f),
            });

            // The labels are chained left to right with 12-point gaps and centred vertically. The
            // cover fills the whole stack.
            _primaryLayoutStack.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_exitFullscreenLabel, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _primaryLayoutStack, NSLayoutAttribute.CenterY, 1f, 0f),
                NSLayoutConstraint.Create(_exitFullscreenLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _primaryLayoutStack, NSLayoutAttribute.Left, 1f, ConstantTable.a(28)),

                NSLayoutConstraint.Create(_exitFullscreenShortcutLabel, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _primaryLayoutStack, NSLayoutAttribute.CenterY, 1f, 0f),
                NSLayoutConstraint.Create(_exitFullscreenShortcutLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _exitFullscreenLabel, NSLayoutAttribute.Right, 1f, 12f),

                NSLayoutConstraint.Create(_exitFullscreenPromptLabel, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _primaryLayoutStack, NSLayoutAttribute.CenterY, 1f, 0f),
                NSLayoutConstraint.Create(_exitFullscreenPromptLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _exitFullscreenShortcutLabel, NSLayoutAttribute.Right, 1f, 12f),

                NSLayoutConstraint.Create(_fullscreenIconButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _primaryLayoutStack, NSLayoutAttribute.Top, 1f, 10f),
                NSLayoutConstraint.Create(_fullscreenIconButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _primaryLayoutStack, NSLayoutAttribute.Right, 1f, ConstantTable.a(75)),
                NSLayoutConstraint.Create(_fullscreenIconButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _primaryLayoutStack, NSLayoutAttribute.Bottom, 1f, ConstantTable.a(75)),
                NSLayoutConstraint.Create(_fullscreenIconButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, _fullscreenIconButton, NSLayoutAttribute.Height, 1f, 0f),

                NSLayoutConstraint.Create(_pressEnterMessageCover, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _primaryLayoutStack, NSLayoutAttribute.Top, 1f, 0f),
                NSLayoutConstraint.Create(_pressEnterMessageCover, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _primaryLayoutStack, NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(_pressEnterMessageCover, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _primaryLayoutStack, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(_pressEnterMessageCover, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _primaryLayoutStack, NSLayoutAttribute.Bottom, 1f, 0f),
            });
        }

        /// <summary>
        /// Gets a new instance of <see cref="ThemedTextField2"/>.
        /// </summary>
        /// <returns>The instance.</returns>
        private ThemedTextField2 CreateExitFullscreenLabel()
        {
            return new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                TextTheme = TitleTextFontColor,
                Alignment = NSTextAlignment.Left,
                Font = _exitFullscreenShortcutFont,
            };
        }
    }
}
