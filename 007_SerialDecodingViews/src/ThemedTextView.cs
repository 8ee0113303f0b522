/*
 * A themed, bordered macOS panel split into a fixed-height header strip above a content area. The
 * constructor builds the header's title field and value label and the content view, and registers
 * each in one shared disposable collection. Auto Layout constraints then tie them together.
 * Setting ValueText updates the label, then recomputes the title's left inset from the current
 * frame widths so the title and value pair shifts toward the middle. Disposing with disposing true
 * releases the shared collection before base disposal.
 */
using System;
using System.Reactive.Disposables;

using AppKit;

using CoreGraphics;

using Foundation;

using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    public class ThemedTextView : ThemedView
    {
        /// <summary>
        /// Holds every subview the constructor creates, so that Dispose can release them together.
        /// </summary>
        private readonly CompositeDisposable mDisposables;
        private readonly ThemedTextField2 mTitleView;
        private readonly NSView mContentView;

        private readonly EllipsizedLabel mValueLabel;
        private NSLayoutConstraint mTitleOffsetConstraint;

        public ThemedTextView()
        {
            // Alias for this, used only when adding the outer constraints at the end of the
            // constructor.
            var lMyView = this;
            this.mDisposables = new CompositeDisposable();
            // The panel is sized and placed by constraints from its host rather than by its
            // autoresizing mask.
            base.TranslatesAutoresizingMaskIntoConstraints = false;

            this.BorderWidth = (nfloat)ConstantTable.c(34);
            this.CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
            this.BorderTheme = (ThemeArgs)ConstantTable.a(150);
            this.BackgroundTheme = (ThemeArgs)ConstantTable.a(85);

            // Header strip holding the title and value, pinned to this view's top edge at a fixed
            // height.
            var lLayoutView = new ThemedView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundTheme = (ThemeArgs)ConstantTable.a(151),
            };
            this.mDisposables.Add(lLayoutView);
            this.AddSubview(lLayoutView);

            this.mTitleView = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                StringValue = "View",
                DrawsBackground = false,
                TextTheme = (ThemeArgs)ConstantTable.a(152),
                Alignment = NSTextAlignment.Right,
            };
            this.mDisposables.Add(this.mTitleView);
            lLayoutView.AddSubview(this.mTitleView);

            // Single-line middle truncation keeps both the start and the end of a long value
            // visible inside the header's right margin.
            this.mValueLabel = new EllipsizedLabel(AppFonts.SystemFontMedium, ConstantTable.c(8))
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                UsesSingleLineMode = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle,
                TruncateEnabled = true,
                TextColor = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.a(152)),
                TranslatesAutoresizingMaskIntoConstraints = false,
            };
            this.mDisposables.Add(this.mValueLabel);
            lLayoutView.AddSubview(this.mValueLabel);

            this.mContentView = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };
            this.mDisposables.Add(this.mContentView);
            this.AddSubview(this.mContentView);

            // Kept in a field so that the ValueText setter can change its constant. It starts at a
            // fixed 5-point gap until the first value is set.
            this.mTitleOffsetConstraint = NSLayoutConstraint.Create(this.mTitleView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, lLayoutView, NSLayoutAttribute.Left, 1, 5);

            // Header-internal layout: the title follows the adjustable left gap, the value starts
            // 5 points right of the title, and both share one alignment attribute with the header.
            var lTextField = new NSLayoutConstraint[5];
            lTextField[0] = this.mTitleOffsetConstraint;
            lTextField[1] = NSLayoutConstraint.Create(this.mTitleView, (NSLayoutAttribute)(long)ConstantTable.a(14), NSLayoutRelation.Equal, lLayoutView, (NSLayoutAttribute)(long)ConstantTable.a(14), 1, 0);
            lTextField[2] = NSLayoutConstraint.Create(this.mValueLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mTitleView, NSLayoutAttribute.Right, 1, 5);
            // LessThanOrEqual lets a short value end early instead of stretching, while a long
            // value is capped 5 points before the header's right edge and truncated.
            lTextField[3] = NSLayoutConstraint.Create(this.mValueLabel, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, lLayoutView, NSLayoutAttribute.Right, 1, -5);
            lTextField[4] = NSLayoutConstraint.Create(this.mValueLabel, (NSLayoutAttribute)(long)ConstantTable.a(14), NSLayoutRelation.Equal, lLayoutView, (NSLayoutAttribute)(long)ConstantTable.a(14), 1, 0);
            lLayoutView.AddConstraints(lTextField);

            // Outer layout: the header spans top, left and right at a fixed height. The content
            // view fills everything from the header's bottom to this view's bottom, offset by a
            // table constant.
            var lItem1 = new NSLayoutConstraint[8];
            lItem1[0] = NSLayoutConstraint.Create(lLayoutView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0);
            lItem1[1] = NSLayoutConstraint.Create(lLayoutView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0);
            lItem1[2] = NSLayoutConstraint.Create(lLayoutView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0);
            lItem1[3] = NSLayoutConstraint.Create(lLayoutView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 0, (nfloat)ConstantTable.a(28));
            lItem1[4] = NSLayoutConstraint.Create(this.mContentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, lLayoutView, NSLayoutAttribute.Bottom, 1, 0);
            lItem1[5] = NSLayoutConstraint.Create(this.mContentView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0);
            lItem1[6] = NSLayoutConstraint.Create(this.mContentView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0);
            lItem1[7] = NSLayoutConstraint.Create(this.mContentView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, (nfloat)ConstantTable.a(153));
            lMyView.AddConstraints(lItem1);
        }

        /// <summary>
        /// A click that reaches this handler makes the panel the window's first responder before
        /// the default mouse-up handling runs.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            this.BecomeFirstResponder();
            this.Window.MakeFirstResponder(this);
            base.MouseUp(theEvent);
        }

        public string TitleText
        {
            get
            {
                return this.mTitleView.StringValue;
            }
            set
            {
                this.mTitleView.StringValue = value;
            }
        }

        public string ValueText
        {
            get
            {
                return this.mValueLabel.StringValue;
            }
            set
            {
                this.mValueLabel.StringValue = value;
                CGRect lFrame = this.Frame;
                // Horizontal space left after the title and value; half of it becomes the title's
                // left gap. For example, a 300-point frame, an 80-point title and a 120-point
                // value leave 100 points, giving a 50-point inset that centres the pair. If title
                // and value together are wider than the frame, the inset comes out negative.
                nfloat dX = lFrame.Width - this.mTitleView.Frame.Width - this.mValueLabel.Frame.Width;
                this.mTitleOffsetConstraint.Constant = dX / 2;
                // Requests a constraint update so the changed constant is applied.
                this.UpdateConstraints();
            }
        }

        /// <summary>
        /// Callers add their own views here, below the header.
        /// </summary>
        public NSView ContentView
        {
            get
            {
                return this.mContentView;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Subviews are released only on explicit disposal, not on the finalizer path.
            if (disposing)
            {
                this.mDisposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
