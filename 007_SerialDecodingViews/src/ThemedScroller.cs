/*
 * Scroller that paints its knob and slot in theme colours and picks the knob colour from hover and
 * press state. Colours are read from the constant table when the scroller is built and read again
 * in Change, which runs on the main scheduler each time the theme changes. Hover state comes from
 * a tracking area that is rebuilt whenever the frame size changes. Dispose ends the theme
 * subscription and removes the tracking area.
 */
namespace SerialDecodingViews
{
    using System;
    using System.Reactive.Linq;
    using AppKit;
    using CoreGraphics;
    using Foundation;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.Services.Themes;

    public class ThemedScroller : NSScroller
    {
        /// <summary>
        /// Theme-change subscription; it must be disposed or the observable keeps this scroller
        /// alive and keeps calling Change.
        /// </summary>
        private readonly IDisposable disp;
        /// <summary>
        /// Initial colours, replaced by Change on each theme switch.
        /// </summary>
        private NSColor scrollbarKnobColourClick = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.GetInt32(198));
        private NSColor scrollbarKnobColour = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.GetInt32(205));
        private NSColor scrollbarKnobColourHighlight = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.GetInt32(206));
        private NSColor scrollbarKnobSlotColour = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.GetInt32(197));
        NSTrackingArea trackingArea;
        bool isHighlight;
        bool isDown;

  
        public ThemedScroller()
        {
            var sync = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
            // ObserveOn the main scheduler makes Change run on the UI thread, where setting
            // NeedsDisplay is allowed.
            this.disp = Theme.ThemeChanged.ObserveOn(sync.MainScheduler).Subscribe(theme =>
            {
                Change(theme);
            });
        }

        public ThemedScroller(CGRect frame) : base(frame)
        {
            var sync = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
            this.disp = Theme.ThemeChanged.ObserveOn(sync.MainScheduler).Subscribe(theme =>
            {
                Change(theme);
            });
        }


        public override void DrawKnob()
        {
            var region = this.RectForPart((NSScrollerPart)(long)ConstantTable.GetInt32(1));
            CGRect knobSlotRectInset;
            nfloat radius;
            // A part wider than tall is taken as horizontal, and the inset is applied across its
            // thin side; the other branch does the same for vertical parts.
            var aspect = region.Width > region.Height;
            if (aspect)
            {
                knobSlotRectInset = new CGRect(region.X, region.Y + ConstantTable.GetInt32(3), region.Width, region.Height - ConstantTable.GetInt32(1));
                radius = (region.Height - ConstantTable.GetInt32(1)) / ConstantTable.GetInt32(1);
            }
            else
            {
                knobSlotRectInset = new CGRect(region.X + ConstantTable.GetInt32(3), region.Y, region.Width - ConstantTable.GetInt32(1), region.Height);
                radius = (region.Width - ConstantTable.GetInt32(1)) / ConstantTable.GetInt32(1);
            }


            using (var knobPath = NSBezierPath
                                     .FromRoundedRect(knobSlotRectInset, radius, radius))
            {
                // Press takes priority over hover: the click colour wins, then the highlight
                // colour, then the normal colour.
                var scrollerColor = isHighlight ? scrollbarKnobColourHighlight : scrollbarKnobColour;

                if (isDown)
                    scrollerColor = scrollbarKnobColourClick;

                scrollerColor.SetFill();
                knobPath.Fill();

            }


        }


        public override void DrawKnobSlot(CGRect slotRect, bool highlight)
        {
            // When the scroller has no usable parts the slot is filled with clear, so an empty
            // track shows nothing.
            var color = UsableParts > 0 ?
                        scrollbarKnobSlotColour : NSColor.Clear;

            using (var slotRoundedRectPath = NSBezierPath.FromRect(slotRect))
            {
                color.SetFill();
                slotRoundedRectPath.Fill();
            }
        }

        public override void SetFrameSize(CGSize newSize)
        {

            // The old size has to be read before the base call, which updates Frame.
            var oldSize = this.Frame;
            var sizeChanged = oldSize.Size != newSize;
            base.SetFrameSize(newSize);

            if (sizeChanged)
            {
                // The previous area is removed first, so resizes do not pile up areas that report
                // enter and exit events for old bounds.
                if (trackingArea != null)
                    RemoveTrackingArea(trackingArea);

                // The new area takes its origin from the table and its size from newSize, so it
                // follows the scroller's current size.
                trackingArea = new NSTrackingArea(new CGRect(new CGPoint(ConstantTable.GetFloat(12), ConstantTable.GetFloat(12)), newSize),
                                 (NSTrackingAreaOptions)(long)ConstantTable.GetInt32(200),
                                 this,
                                 null);
                AddTrackingArea(trackingArea);
            }
        }

        public override void MouseEntered(NSEvent theEvent)
        {
            isHighlight = true;


            base.MouseEntered(theEvent);
        }

        public override void MouseExited(NSEvent theEvent)
        {
            isHighlight = false;

            base.MouseExited(theEvent);
        }

        public override void MouseDown(NSEvent theEvent)
        {
            // isDown is true only while base.MouseDown runs, so any knob drawing during that call
            // uses the click colour.
            this.isDown = true;

            base.MouseDown(theEvent);

            this.isDown = false;
        }

        public override NSControlSize ControlSize
        {
            get
            {
                // The setter discards assigned values, so the control size always comes from this
                // table value.
                return (NSControlSize)(long)ConstantTable.GetInt32(1);
            }
            set
            {

            }
        }

        /// <summary>
        /// Rereads all four colours from the table, so later draws use the new theme.
        /// </summary>
        private void Change(Theme theme)
        {
            scrollbarKnobColour = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.GetInt32(205));
            scrollbarKnobColourClick = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.GetInt32(198));
            this.NeedsDisplay = true;
            scrollbarKnobSlotColour = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.GetInt32(197));
            scrollbarKnobColourHighlight = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.GetInt32(206));
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disp.Dispose();

                if (trackingArea != null)
                    RemoveTrackingArea(trackingArea);
            }

            base.Dispose(disposing);
        }
    }
}
