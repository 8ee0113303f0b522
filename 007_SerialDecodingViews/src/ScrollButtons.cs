using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    /// <summary>
    /// Stepper with plus and minus image buttons, each 20 by 20 points with empty titles so only
    /// the image shows.
    /// </summary>
    public class ScrollButtons : StepperView
    {
        private static readonly CGSize ButtonSize = new CGSize(20, 20);

        public ScrollButtons()
        {
            AccessibilityIdentifier.Caption = "IconsImages.General_UpButtonPlus_alpha_40x40";
            AccessibilityIdentifier.ContentSize = ButtonSize;
            AccessibilityIdentifier.Title = "";
            OffTitle.Caption = "IconsImages.General_DownButtonMinus_alpha_40x40";
            OffTitle.ContentSize = ButtonSize;
            OffTitle.Title = "";
            // Both constructors set the same captions, sizes and IsEnabled value; change them
            // together.
            IsEnabled = 4;
        }
        /// <summary>
        /// showTopButton is passed through to the base view; the other base flags are fixed here.
        /// </summary>
        public ScrollButtons(NSView pv, bool showTopButton = true) :
            base(pv, true, true, false, showTopButton)
        {
            AccessibilityIdentifier.Caption = "IconsImages.General_UpButtonPlus_alpha_40x40";
            AccessibilityIdentifier.ContentSize = ButtonSize;
            AccessibilityIdentifier.Title = "";
            OffTitle.Caption = "IconsImages.General_DownButtonMinus_alpha_40x40";
            OffTitle.ContentSize = ButtonSize;
            OffTitle.Title = "";
            IsEnabled = 4;
        }
    }
}
