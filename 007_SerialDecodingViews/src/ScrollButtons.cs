/*
 * Configures a StepperView as a pair of scroll buttons. The right button gets the up/plus icon and
 * the left button the down/minus icon, both drawn at 20×20 with empty titles, and ButtonWidth is
 * set to 4.
 */
using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    public class ScrollButtons : StepperView
    {
        /// <summary>
        /// One shared size that both buttons and both constructors use.
        /// </summary>
        private static readonly CGSize ButtonSize = new CGSize(20, 20);

        public ScrollButtons()
        {
            RightButton.IconName = "IconsImages.General_UpButtonPlus_alpha_40x40";
            RightButton.ImageSize = ButtonSize;
            RightButton.Title = "";
            LeftButton.IconName = "IconsImages.General_DownButtonMinus_alpha_40x40";
            LeftButton.ImageSize = ButtonSize;
            LeftButton.Title = "";
            // Both constructors set the same captions, sizes and ButtonWidth value; change them
            // together.
            ButtonWidth = 4;
        }
        /// <summary>
        /// Callers choose only showTopButton; the other three flags passed to StepperView are
        /// fixed.
        /// </summary>
        public ScrollButtons(NSView pv, bool showTopButton = true) :
            base(pv, true, true, false, showTopButton)
        {
            RightButton.IconName = "IconsImages.General_UpButtonPlus_alpha_40x40";
            RightButton.ImageSize = ButtonSize;
            RightButton.Title = "";
            LeftButton.IconName = "IconsImages.General_DownButtonMinus_alpha_40x40";
            LeftButton.ImageSize = ButtonSize;
            LeftButton.Title = "";
            ButtonWidth = 4;
        }
    }
}
