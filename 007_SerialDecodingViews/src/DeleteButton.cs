/*
 * Turns a stepper view into a single delete button: the right-hand button shows only a delete
 * icon, and its clicks are exposed as this view's Clicked event.
 */
using System;

using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    public class DeleteButton : StepperView
    {
        public DeleteButton(NSView container, bool disableDefaultStyle, CGSize size)
          : base(container, true, false, false, disableDefaultStyle)
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            // Clearing the title leaves the icon as the button's only content.
            RightButton.Title = string.Empty;
            RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            RightButton.ImageSize = size;
            RightButton.IconName = "IconsImages.Measurements_Delete_alpha_48x64";
        }

        // 
        //   Events
        //
        public event EventHandler Clicked
        {
            // Handlers are attached straight to RightButton, so removing one needs the same
            // delegate instance.
            add => RightButton.Clicked += value;
            remove => RightButton.Clicked -= value;
        }
    }
}
