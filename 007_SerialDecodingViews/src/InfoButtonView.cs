/*
 * Builds a composite view made of a themed icon button and an optional image view overlaid near
 * the button's top-left corner. The constructor stores the key, icon name, accessibility text and
 * image size, then builds the subviews, lays them out and binds localization. Click handling,
 * corner radius and enabled state are forwarded straight to the inner button. Every disposable
 * created along the way goes into one CompositeDisposable, which is released when the view is
 * disposed.
 */
using System;
using System.Reactive.Disposables;
using Velbebex.MVVM.Cocoa;

using AppKit;

using CoreGraphics;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    public partial class InfoButtonView : NSView
    {
        /// <summary>
        /// Used as the button's IconName, not as its visible title, which stays empty.
        /// </summary>
        private readonly string captionText;
        /// <summary>
        /// Localization key bound to the button once the layout constraints exist.
        /// </summary>
        private readonly string localizationKey;
        /// <summary>
        /// Localized onto the image view, which has no other text.
        /// </summary>
        private readonly string accessibilityLabel;
        /// <summary>
        /// Shared by the button's icon and the overlay image, so both render at the same width and
        /// height.
        /// </summary>
        private readonly CGSize size;
        protected ThemedButton3 button;
        private NSImageView imageView;
        private bool showsImage;
        /// <summary>
        /// Holds the two subviews and both localization bindings; disposing the view releases them
        /// together.
        /// </summary>
        protected readonly CompositeDisposable subscriptions = new CompositeDisposable();


        /// <summary>
        /// Raised when the button is clicked.
        /// </summary>
        public event EventHandler Clicked
        {
            // Handlers are attached to the inner button, so the button must exist before anyone
            // subscribes; the constructor guarantees this.
            add => button.Clicked += value;
            remove => button.Clicked -= value;
        }

        public nfloat CornerRadius
        {
            get => button.RoundedCornerRadius;
            set => button.RoundedCornerRadius = value;
        }

        public bool ShowsImage
        {
            get { return showsImage; }
            set
            {
                // The early return skips redundant writes to Hidden when the value does not
                // change.
                if (showsImage == value) return;
                showsImage = value;
                // The image view's Hidden is set to the negation of this value, so setting
                // ShowsImage to true makes the image visible.
                imageView.Hidden = !showsImage;
            }
        }

        /// <summary>
        /// Reads and writes the inner button's Enabled flag directly, with no cached copy in this
        /// view.
        /// </summary>
        public bool IsButtonEnabled
        {
            get { return button.Enabled; }
            set
            {
                button.Enabled = value;
            }
        }

        public InfoButtonView(string localizationKey, string captionText, string accessibilityLabel, int width, int height)
        {
            // All fields must be assigned before MakeUi runs, because MakeUi reads every one of
            // them.
            this.captionText = captionText;
            this.localizationKey = localizationKey;
            this.accessibilityLabel = accessibilityLabel;
            size = new CGSize(width, height);

            MakeUi();
        }

        private void MakeUi()
        {
            // Turning off autoresizing masks on this view and on each subview lets the explicit
            // constraints below fully decide the layout.
            TranslatesAutoresizingMaskIntoConstraints = false;
            button = new ThemedButton3
            {
                Title = "",
                IconName = captionText,
                BorderWidth = 0,
                ImageSize = size,
                ImagePosition = NSCellImagePosition.ImageAbove,
                RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadius,
                DisabledBackgroundTheme = (ThemeArgs)ConstantTable.a(94),
                Font = AppFonts.SystemFontExtraSmall,
                BackgroundTheme = (ThemeArgs)ConstantTable.a(94),
                ShadowsEnabled = true
            };
            // Starts hidden, which matches the default false of showsImage; the two stay in step
            // only through the ShowsImage setter.
            imageView = new NSImageView {Hidden = true};
            subscriptions.Add(imageView.Localize(accessibilityLabel));
            imageView.Image.Size = size;

            AddSubview(button);
            AddSubview(imageView);
            subscriptions.Add(button);
            subscriptions.Add(imageView);
            // Covers both the button and the image view, since they are the only subviews added so
            // far.
            var subviews = Subviews;
            foreach (var item in subviews)
            {
                item.TranslatesAutoresizingMaskIntoConstraints = false;
            }

            // Runs after both subviews are in the hierarchy, because the constraints refer to them
            // and to this view.
            CreateLayoutConstraints();

            subscriptions.Add(button.Localize(localizationKey));
        }

        /// <summary>
        /// Subclasses can override this to change the layout; it runs inside the constructor, after
        /// the fields and subviews are already set up.
        /// </summary>
        protected virtual void CreateLayoutConstraints()
        {
            // The image view is offset 2 points from the button's top and left edges. The button
            // is pinned to this view's edges, with its left edge 1 point in. This view gets a
            // fixed width and height from table values.
            var constraints = new[]
            {
                NSLayoutConstraint.Create(
                    imageView,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    button,
                    NSLayoutAttribute.Top,
                    1,
                    2
                ),
                NSLayoutConstraint.Create(
                    imageView,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    button,
                    NSLayoutAttribute.Left,
                    1,
                    2
                ),
                NSLayoutConstraint.Create(
                    imageView,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    button,
                    NSLayoutAttribute.Right,
                    1,
                    ConstantTable.a(76)
                ),
                NSLayoutConstraint.Create(
                    button,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Top,
                    1,
                    0
                ),
                NSLayoutConstraint.Create(
                    button,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Left,
                    1,
                    1
                ),
                NSLayoutConstraint.Create(
                    button,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Right,
                    1,
                    0
                ),
                NSLayoutConstraint.Create(
                    button,
                    NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Bottom,
                    1,
                    0),
                NSLayoutConstraint.Create(
                    this,
                    NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal,
                    null,
                    NSLayoutAttribute.NoAttribute,
                    1f,
                    ConstantTable.a(67)),
                NSLayoutConstraint.Create(
                    this,
                    NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    null,
                    NSLayoutAttribute.NoAttribute,
                    1f,
                    ConstantTable.a(55))
            };
            AddConstraints(constraints);
        }

        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit dispose, not during finalization.
            if (disposing)
            {
                subscriptions.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
