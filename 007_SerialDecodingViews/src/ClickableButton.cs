/*
 * Button that raises Clicked only on double or later clicks, then passes every mouse-down to
 * normal handling.
 */
using AppKit;
using Foundation;
using System;

namespace SerialDecodingViews
{
	public class ClickableButton : NSButton {
		public event Action Clicked;

		public override void MouseDown(NSEvent theEvent)
		{
			if (theEvent.ClickCount > 1) {
				Action a = this.Clicked;
				if (a != null) {
					a ();
				}
			}
			base.MouseDown (theEvent);
		}
	}
}
