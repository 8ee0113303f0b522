using Foundation;
using System;
using System.Globalization;
using System.IO;
using System.Reactive.Disposables;
using CoreGraphics;
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.Interfaces;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    /// <summary>
    /// A themed button with a label, an image, or both.
    /// </summary>
    public abstract partial class ThemedButton2 : NSButton
    {
        #region Private Fields

        private NSString label = new NSString("");
        private NSColor fillColor;
        private NSBezierPath outlinePath;
        private CGPoint labelOrigin;
        private CGPoint imageOrigin;
        private NSStringAttributes labelAttributes = new NSStringAttributes();
        private NSTextAlignment textAlignment;
        private CachedIconImage icon;
        private NSImage image;
        private int imageWidth = -1;
        private int imageHeight = -1;
        private CGRect contentFrame;
        private int width = -1;
        private int minimumWidth = 50;
        private int height = 22;
        private bool needsLayout;
        private NSLayoutConstraint widthConstraint;
        private NSLayoutConstraint heightConstraint;

        /// <summary>
        /// Selection state of the button.
        /// </summary>
        private bool isSelected;

        private readonly string labelResourceId;
        private readonly string imageResourceId;

        // optional callback that maps the label resource identifier to a localization key
        private readonly Func<string, string> labelKeySelector;

        // optional callback that maps the image resource identifier to a resource key
        private readonly Func<string, string> imageKeySelector;

        private readonly bool useIcon;
        private readonly Func<int, string, string> labelFormatter;

        // When false, mouse interaction is ignored.
        private bool isEnabled = true;

        protected bool isCompact;

        protected bool isShadowed;

        protected bool isScalable;

        protected bool isRounded;

        protected bool isImageFirst;

        protected bool isMultiline;

        private readonly int padding;

        protected int verticalCornerInset = IndicatorStyle.CornerRadiusLarge;

        protected int horizontalCornerInset = IndicatorStyle.CornerRadiusLarge;

        private ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
        private Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();

        private readonly CompositeDisposable disposables = new CompositeDisposable();

        #endregion Private Fields

        #region Backing Fields

        private bool isActive = true;
        private string resourceKey;
        private int borderWidth = 0;

        /// <summary>
        /// Indicates whether the click of the current mouse press has already been reported.
        /// </summary>
        private bool clickHandled = false;

        private bool isDisposed;

        private NSColor primaryBorderColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonBorder);
        private ThemeArgs primaryBorderTheme = ThemeArgs.ButtonBorder;
        private NSColor secondaryBorderColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonBorderSecondary);
        private ThemeArgs secondaryBorderTheme = ThemeArgs.ButtonBorderSecondary;
        private NSColor highlightBorderColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonBorder);
        private ThemeArgs highlightBorderTheme = ThemeArgs.ButtonBorder;
        private NSColor backgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonBackground);
        private ThemeArgs backgroundTheme = ThemeArgs.ButtonBackground;
        private NSColor selectedBackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonBackgroundSelected);
        private ThemeArgs selectedBackgroundTheme = ThemeArgs.ButtonBackgroundSelected;
        private NSColor textColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonText);
        private ThemeArgs textTheme = ThemeArgs.ButtonText;
        private NSColor selectedTextColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonTextSelected);
        private ThemeArgs selectedTextTheme = ThemeArgs.ButtonTextSelected;
        private NSColor alternateBackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonBackgroundAlternate);
        private ThemeArgs alternateBackgroundTheme = ThemeArgs.ButtonBackgroundAlternate;
        private NSColor alternateTextColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ButtonTextAlternate);
        private ThemeArgs alternateTextTheme = ThemeArgs.ButtonTextAlternate;

        #endregion Backing Fields

        #region Events

        /// <summary>
        /// Event that is triggered when the enabled state changes.
        /// </summary>
        public event EventHandler EnabledChanged;

        /// <summary>
        /// Event that is triggered when the button is pressed with the mouse.
        /// </summary>
        public event Action<ThemedButton2> Pressed;

        /// <summary>
        /// Event that is triggered when the button is clicked.
        /// </summary>
        public event Action<ThemedButton2> Clicked;

        /// <summary>
        /// An event triggered when the selection state changes.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// An event triggered when the value of the width changes.
        /// </summary>
        public event Action<int> WidthChanged;

        /// <summary>
        /// An event triggered when the value of the height changes.
        /// </summary>
        public event Action<int> HeightChanged;

        #endregion Events

        internal int Padding
        {
            get { return padding; }
        }

        #region Constructors

        /// <summary>
        /// Creates a new themed button.
        /// At least one of the parameters resourceIdForLabel or resourceIdForImage must not be null or empty.
        /// </summary>
        public ThemedButton2(string resourceIdForLabel, string resourceIdForImage = null, Func<string, string> labelKeySelector = null, Func<string, string> imageKeySelector = null, bool useIcon = true, bool isCompact = false,
          bool isShadowed = false, bool isScalable = false, bool isRounded = false, bool isImageFirst = false,
          bool isMultiline = false, Func<int, string, string> labelFormatter = null, int imageWidth = -1, int imageHeight = -1, int padding = 0)
        {
            // Empty strings count as missing here, so a button always has at least one non-empty
            // resource identifier to show.
            if (string.IsNullOrEmpty(resourceIdForLabel) && string.IsNullOrEmpty(resourceIdForImage))
                throw new ArgumentException("One of the arguments resourceIdForLabel or resourceIdForImage must not be null.");

            this.labelResourceId = resourceIdForLabel;
            this.imageResourceId = resourceIdForImage;
            this.labelKeySelector = labelKeySelector;
            this.imageKeySelector = imageKeySelector;
            this.labelFormatter = labelFormatter;
            this.useIcon = useIcon;
            this.isCompact = isCompact;
            this.isShadowed = isShadowed;
            this.isScalable = isScalable;
            this.isRounded = isRounded;
            this.isImageFirst = isImageFirst;
            this.isMultiline = isMultiline;
            this.padding = padding;
            this.imageWidth = imageWidth;
            this.imageHeight = imageHeight;

            // Falls back to the image identifier only when the label identifier is null; an empty
            // label identifier is kept as the key.
            ResourceKey = resourceIdForLabel ?? this.imageResourceId;

            labelAttributes.ForegroundColor = textColor;
            TranslatesAutoresizingMaskIntoConstraints = false;
            Bordered = false;
            // Every inset below uses this value. With 2, the content area loses 2 points on each
            // side and the minimum width gains 8 points.
            BorderWidth = 2;
            ImagePosition = NSCellImagePosition.ImageLeft;
            TextAlignment = NSTextAlignment.Left;
            fillColor = backgroundColor;

            if (this.imageResourceId != null)
            {
                if (this.useIcon)
                {
                    // The icon's own reported size replaces the requested width and height, so
                    // imageWidth and imageHeight hold the icon's dimensions from here on.
                    icon = new CachedIconImage(imageKeySelector?.Invoke(this.imageResourceId) ?? this.imageResourceId, imageWidth, imageHeight);
                    Image = new NSImage(icon.Image, new CGSize(imageWidth, imageHeight));
                    CGSize iconSize = icon.GetSize();
                    this.imageWidth = (int)iconSize.Width;
                    this.imageHeight = (int)iconSize.Height;
                }
                else
                {
                    // The setter reads value.CGImage, so the resource loaded here must decode to
                    // an image.
                    DisplayImage = LoadImage();
                }
            }

            // This constraint only sets a lower bound and starts from the unset width of -1.
            // UpdateWidth keeps its constant in step with the width field.
            this.widthConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, 1, width);
            // The height is pinned exactly, 22 points by default, and is changed only through
            // ContentHeight.
            this.heightConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, height);
            AddConstraints(new[] { widthConstraint, heightConstraint });

            // Both subscriptions are held in disposables and are released together in Dispose.
            disposables.Add(Theme.ThemeChanged.Subscribe(this.OnThemeChanged));
            disposables.Add(this.localizer.CultureChanged.Subscribe(this.OnCultureChanged));
            // Runs after the fields and constraints exist, because setting StringValue resizes the
            // button and updates the width constraint.
            UpdateLabel();
        }
        #endregion Constructors

        #region AppKit-Derived Properties and Methods

        /// <summary>
        /// The preferred size of the button.
        /// </summary>
        public override CGSize IntrinsicContentSize
        {
            get
            {
                // The width is never reported below the minimum width, so the layout engine sees
                // at least the space the label and image need.
                return new CGSize(EffectiveWidth, (float)height);
            }
        }

        #endregion AppKit-Derived Properties and Methods

        #region Public Properties

        /// <summary>
        /// The image drawn by the button.
        /// </summary>
        private NSImage DisplayImage
        {
            get
            {
                // When the icon is used, every read builds a new NSImage from the cached icon.
                // Reads in the same pass therefore return different instances.
                if (!useIcon || icon?.Image == null)
                    return image;

                return new NSImage(icon.Image, new CGSize(imageWidth, imageHeight));
            }
            set
            {
                // The setter does nothing when icons are used, so a loaded image is kept only on
                // the non-icon path.
                if (image == value)
                    return;

                if (useIcon)
                    return;

                image = new NSImage(value.CGImage, new CGSize(imageWidth, imageHeight));
                Image = image;
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }

            set
            {
                if (isActive == value)
                    return;

                isActive = value;
                UpdateColors();
                NeedsDisplay = true;
            }
        }

        /// <summary>
        /// Selection state of this button.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                if (isSelected == value)
                    return;

                isSelected = value;
                UpdateColors();
                // The icon's highlight follows the selection, so both change in the same step.
                if (icon != null)
                    icon.Highlighted = isSelected;

                NeedsDisplay = true;

                EventHandler handler = this.SelectionChanged;
                if (handler == null) return;
                handler.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resource key of this button.
        /// </summary>
        public string ResourceKey
        {
            get
            {
                return resourceKey;
            }

            set
            {
                resourceKey = value;
            }
        }

        /// <summary>
        /// The text of the label of the button.
        /// </summary>
        public override string StringValue
        {
            get
            {
                return label.ToString();
            }

            set
            {
                // Setting the same text again skips the resize.
                if (label.Equals(value))
                    return;

                label = new NSString(value);
                UpdateSize();
            }
        }

        /// <summary>
        /// Gets the font to be used when drawing the label of the button.
        /// </summary>
        public override NSFont Font
        {
            get
            {
                // Until a font is assigned, the label is measured and drawn with the base button
                // font.
                return labelAttributes.Font ?? base.Font;
            }

            set
            {
                if (labelAttributes.Font != null)
                {
                    if (labelAttributes.Font.Equals(value))
                        return;
                }

                labelAttributes.Font = value;
                UpdateSize();
            }
        }

        /// <summary>
        /// Gets or sets the alignment of the label.
        /// </summary>
        public NSTextAlignment TextAlignment
        {
            get
            {
                return textAlignment;
            }

            set
            {
                if (textAlignment == value)
                    return;

                textAlignment = value;
                UpdateLayout(Frame);
            }
        }

        #endregion Public Properties

        public int BorderWidth
        {
            get
            {
                return borderWidth;
            }

            set
            {
                borderWidth = value;
            }
        }

        public int ContentWidth
        {
            get
            {
                return width;
            }
            set
            {
                if (width == value)
                    return;

                // Values at or below the current minimum are ignored. With a minimum of 50,
                // setting 50 does nothing and setting 51 is applied.
                if (value > minimumWidth)
                {
                    width = value;
                    UpdateWidth(width);
                }
            }
        }

        public int ContentHeight
        {
            get
            {
                return height;
            }
            set
            {
                if (height == value)
                    return;

                height = value;
                UpdateHeight(height);
            }
        }

        private void UpdateMinimumWidth(int value)
        {
            minimumWidth = value;

            // The width never falls below the minimum width.
            if (width < minimumWidth)
                UpdateWidth(minimumWidth);

            // This flag makes the next DrawRect rebuild the outline path and recompute the image
            // and label positions.
            needsLayout = true;
            NeedsDisplay = true;
        }

        /// <summary>
        /// Gets the current button width.
        /// </summary>
        public int EffectiveWidth
        {
            // For example, an unset width of -1 with a minimum of 50 gives 50.
            get { return Math.Max(width, minimumWidth); }
        }

        /// <summary>
        /// Method updates the width of this button and notifies listeners.
        /// </summary>
        /// <param name="newWidth">Width of this button.</param>
        private void UpdateWidth(int newWidth)
        {
            width = newWidth;
            // The constraint constant is updated before listeners are notified, so handlers see
            // the new size already in effect.
            widthConstraint.Constant = newWidth;
            RefreshLayout();

            Action<int> handler = WidthChanged;
            if (handler == null) return;
            handler.Invoke(newWidth);
        }

        /// <summary>
        /// Method updates the height of this button and notifies listeners.
        /// </summary>
        /// <param name="newHeight">Height of this button.</param>
        private void UpdateHeight(int newHeight)
        {
            height = newHeight;
            heightConstraint.Constant = newHeight;
            RefreshLayout();

            Action<int> handler = HeightChanged;
            if (handler == null) return;
            handler.Invoke(newHeight);
        }

        private void RefreshLayout()
        {
            // The intrinsic size is invalidated as well so the layout engine asks
            // IntrinsicContentSize again.
            UpdateConstraints();
            InvalidateIntrinsicContentSize();
        }

        protected abstract NSBezierPath CreateOutlinePath(CGRect rect);

        #region AppKit Functions

        /// <summary>
        /// Draws the outline, the image and the label of this button.
        /// </summary>
        /// <param name="dirtyRect">The area to draw.</param>
        public override void DrawRect(CGRect dirtyRect)
        {
            // The outline is cached and is rebuilt only when it is missing or a layout change was
            // flagged.
            if (outlinePath == null || needsLayout)
                outlinePath = CreateOutlinePath(dirtyRect);

            fillColor.SetFill();
            outlinePath.Fill();

            if (isActive)
                primaryBorderColor.SetStroke();
            else
                secondaryBorderColor.SetStroke();

            outlinePath.Stroke();

            // A zero origin counts as not yet computed. An image-only or label-only button resets
            // imageOrigin to zero, so it recomputes its layout on every draw.
            if (imageOrigin.IsEmpty || labelOrigin.IsEmpty || needsLayout)
                UpdateLayout(dirtyRect);

            // For a 100-point-wide dirty rect with a border of 2 and a height of 22, this gives a
            // 96 × 18 source area.
            var sourceRect = new CGRect(0, 0, dirtyRect.Width - 2 * BorderWidth, (nfloat)(height - 2 * BorderWidth));

            var imageRect = new CGRect(imageOrigin.X, imageOrigin.Y, contentFrame.Width, contentFrame.Height);

            var currentImage = DisplayImage;
            currentImage?.Draw(imageRect, sourceRect, NSCompositingOperation.SourceOver, 1, true, new NSDictionary());
            if (!string.IsNullOrEmpty((string)label))
            {
                label.DrawAtPoint(labelOrigin, labelAttributes);
            }
            // The flag is cleared only after the outline and positions have been rebuilt for this
            // draw.
            needsLayout = false;
            NeedsDisplay = true;
        }

        #endregion AppKit Functions

        #region Mouse Events

        /// <summary>
        /// Selects the button and reports the press and the click.
        /// </summary>
        /// <param name="theEvent">Mouse Event from the operating system</param>
        public override void MouseDown(NSEvent theEvent)
        {
            // Presses are ignored while the button is disabled or while isActive is false.
            if (!isEnabled || !isActive)
                return;

            // base.MouseDown runs AppKit's tracking until the mouse is released. Clicked is
            // therefore raised after release, and clickHandled stops MouseUp from raising it a
            // second time.
            clickHandled = false;
            IsSelected = true;

            Pressed?.Invoke(this);
            base.MouseDown(theEvent);

            RaiseClicked();
            clickHandled = true;
        }

        /// <summary>
        /// Reports the click if the mouse press has not reported it yet.
        /// </summary>
        /// <param name="theEvent">Mouse Event from the operating system</param>
        public override void MouseUp(NSEvent theEvent)
        {
            if (!isEnabled)
                return;
            // Clicked is raised here only if MouseDown returned before raising it for this press.
            if (!clickHandled)
            {
                RaiseClicked();
            }
            base.MouseUp(theEvent);
        }

        /// <summary>
        /// Notifies the Clicked event.
        /// </summary>
        private void RaiseClicked()
        {
            Action<ThemedButton2> handler = Clicked;
            if (handler == null) return;
            handler(this);
        }

        #endregion Mouse Events

        /// <summary>
        /// Lets users interact with the button with the mouse.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                // EnabledChanged fires only on an actual change, after the colours have been
                // updated.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    UpdateColors();
                    NeedsDisplay = true;

                    EventHandler handler = this.EnabledChanged;
                    if (handler == null) return;
                    handler.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Method updates the fill and label colors depending on the states.
        /// </summary>
        private void UpdateColors()
        {
            // The normal colour pair is used only when the button is enabled and isActive is
            // true. Every other state uses the alternate colours.
            if (isEnabled && isActive)
            {
                if (isSelected)
                {
                    fillColor = selectedBackgroundColor;
                    labelAttributes.ForegroundColor = selectedTextColor;
                }
                else
                {
                    fillColor = backgroundColor;
                    labelAttributes.ForegroundColor = textColor;
                }
            }
            else if (isSelected)
            {
                fillColor = alternateBackgroundColor;
                labelAttributes.ForegroundColor = alternateTextColor;
            }
            else
            {
                fillColor = alternateTextColor;
                labelAttributes.ForegroundColor = alternateBackgroundColor;
            }
        }

        /// <summary>
        /// Method updates locations of the image and the label.
        /// </summary>
        /// <param name="frame">Frame containing the label and image.</param>
        private void UpdateLayout(CGRect frame)
        {
            // An empty frame leaves the previous origins and content frame untouched.
            if (frame == CGRect.Empty)
                return;

            CGSize labelSize = StringValue.StringSize(labelAttributes);

            // For example, a frame of (0, 0, 100, 22) with a border of 2 gives a content frame of
            // (2, 2, 96, 18).
            contentFrame = new CGRect(frame.X + BorderWidth, frame.Y + BorderWidth, frame.Width - 2 * BorderWidth, frame.Height - 2 * BorderWidth);

            nfloat labelY = contentFrame.Bottom - labelSize.Height;
            // Clamped so a label taller than the content area is never placed below zero.
            labelY = labelY < 0 ? 0 : labelY;
            nfloat labelX = contentFrame.X;
            // For example, with content X 2, width 96, an image width of 16, a label width of 40
            // and a border of 2: 2 + 40 − 20 − 2 = 20.
            nfloat imageX = contentFrame.X + (contentFrame.Width - imageWidth) / 2 - labelSize.Width / 2 - (labelSize.Width > 0 ? BorderWidth : 0);

            switch (TextAlignment)
            {
                case NSTextAlignment.Right:
                    labelX = contentFrame.X + contentFrame.Width - labelSize.Width;
                    break;
                case NSTextAlignment.Center:
                    labelX = contentFrame.X + (contentFrame.Width - labelSize.Width) / 2;
                    break;
            }

            if (DisplayImage != null)
            {
                // When an image is shown, the label starts right after the image width and
                // TextAlignment has no effect.
                labelOrigin = new CGPoint(contentFrame.X + imageWidth, labelY / 2);
                imageOrigin = new CGPoint(imageX, contentFrame.Y + (contentFrame.Height - imageHeight) / 2);

                DisplayImage.Size = new CGSize(imageWidth, imageHeight);
            }
            else
            {
                labelOrigin = new CGPoint(labelX, labelY / 2);
                imageOrigin = new CGPoint();
            }
        }

        /// <summary>
        /// Method updates the label from the resource identifier.
        /// </summary>
        private void UpdateLabel()
        {
            // If an image key selector is given but no label key selector, the label is not
            // localized and keeps its current text.
            if (imageKeySelector != null && labelKeySelector == null)
                return;

            string text = localizer.GetString(labelKeySelector?.Invoke(labelResourceId) ?? labelResourceId);
            // The formatter always receives 0 and the localized text, or the raw identifier when
            // no text was found.
            string formatted = labelFormatter?.Invoke(0, text ?? labelResourceId);
            // The fallback order is formatted text, then localized text, then the raw identifier,
            // then an empty label.
            StringValue = (string)new NSString(formatted ?? text ?? labelResourceId ?? "");
        }

        /// <summary>
        /// Method loads the image from the resource identifier.
        /// </summary>
        /// <returns>The image stored in the resources.</returns>
        private NSImage LoadImage()
        {
            NSImage result = null;

            // The resource must be a byte array. Any other result makes the cast null, and
            // MemoryStream throws ArgumentNullException for a null buffer.
            using (MemoryStream stream = new MemoryStream(localizer.GetObject(imageKeySelector?.Invoke(imageResourceId) ?? imageResourceId) as byte[]))
            {
                result = NSImage.FromStream(stream);
            }

            return result;
        }

        /// <summary>
        /// Method updates the size of the button depending on the label and image.
        /// </summary>
        private void UpdateSize()
        {
            var labelSize = StringValue.StringSize(labelAttributes);

            int labelWidth = (int)labelSize.Width;
            int iconWidth = (DisplayImage != null) ? imageWidth : 0;

            // For example, a 40-point label, a 16-point image and a border of 2 give a minimum of
            // 40 + 16 + 8 = 64.
            UpdateMinimumWidth(labelWidth + iconWidth + 4 * BorderWidth);
        }

        private void OnThemeChanged(Theme theme)
        {
            // Colours are re-read from their theme keys, so each colour follows its ThemeArgs
            // field.
            textColor = ThemeColorExtensions.ToNSColor(textTheme);
            selectedTextColor = ThemeColorExtensions.ToNSColor(selectedTextTheme);
            backgroundColor = ThemeColorExtensions.ToNSColor(backgroundTheme);
            selectedBackgroundColor = ThemeColorExtensions.ToNSColor(selectedBackgroundTheme);
            primaryBorderColor = ThemeColorExtensions.ToNSColor(primaryBorderTheme);
            secondaryBorderColor = ThemeColorExtensions.ToNSColor(secondaryBorderTheme);
            highlightBorderColor = ThemeColorExtensions.ToNSColor(highlightBorderTheme);
            alternateBackgroundColor = ThemeColorExtensions.ToNSColor(alternateBackgroundTheme);
            alternateTextColor = ThemeColorExtensions.ToNSColor(alternateTextTheme);
            UpdateColors();
            // The redraw request is passed to the synchronizer's main-thread invocation instead of
            // setting NeedsDisplay directly from the theme notification.
            this.synchronizer.InvokeOnMainThread(this.Redraw);
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls return early once a disposing call has completed. Finalizer calls
            // never set the flag.
            if (isDisposed)
                return;

            if (disposing)
            {
                icon?.Dispose();
                Image?.Dispose();
                // Ends the theme and culture subscriptions, so no callbacks reach a disposed
                // button.
                disposables?.Dispose();
                isDisposed = true;
            }

            base.Dispose(disposing);
        }

        private void OnCultureChanged(CultureInfo culture)
        {
            // Relabelling goes through StringValue, so a language change can also change the
            // minimum width.
            UpdateLabel();
            NeedsDisplay = true;
        }

        private void Redraw()
        {
            NeedsDisplay = true;
        }
    }
}
