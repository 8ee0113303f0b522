// Stand-in for the macOS framework type AppKit.NSColorPanel, headless: one shared panel; a colour set on it goes to
// the active colour well, which then performs its action.
using System;

namespace AppKit
{
	public partial class NSColorPanel : NSPanel
	{
		static NSColorPanel shared;
		NSColorWell well;
		NSColor color = NSColor.White;

		public static NSColorPanel SharedColorPanel => shared ??= new NSColorPanel ();

		public virtual NSColor Color {
			get => color;
			set {
				color = value;
				if (well == null)
					return;
				well.Color = value;
				well.PerformClick (this);
			}
		}

		internal void Attach (NSColorWell colorWell)
		{
			well = colorWell;
		}
	}
}
