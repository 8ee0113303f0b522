// Stand-in for the macOS framework type AppKit.NSColorWell, headless: it holds its colour; activating it shows the
// shared colour panel, whose colour it then takes.
using System;

namespace AppKit
{
	public partial class NSColorWell : NSControl
	{
		public NSColorWell ()
		{
		}

		public virtual NSColor Color { get; set; } = NSColor.White;

		public bool IsActive { get; private set; }

		public virtual void Activate (bool exclusive)
		{
			IsActive = true;
			NSColorPanel.SharedColorPanel.Attach (this);
			NSColorPanel.SharedColorPanel.MakeKeyAndOrderFront (this);
		}

		public virtual void Deactivate ()
		{
			IsActive = false;
			NSColorPanel.SharedColorPanel.Attach (null);
		}
	}
}
