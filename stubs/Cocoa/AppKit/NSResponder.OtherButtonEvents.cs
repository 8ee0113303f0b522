// Stand-in for the macOS framework type AppKit.NSResponder, headless: the right and other button and cursor update event methods the graph overrides.
namespace AppKit
{
	public partial class NSResponder
	{
		public virtual void RightMouseUp (NSEvent theEvent)
		{
		}

		public virtual void RightMouseDragged (NSEvent theEvent)
		{
		}

		public virtual void OtherMouseDown (NSEvent theEvent)
		{
		}

		public virtual void OtherMouseUp (NSEvent theEvent)
		{
		}

		public virtual void OtherMouseDragged (NSEvent theEvent)
		{
		}

		public virtual void CursorUpdate (NSEvent theEvent)
		{
		}
	}
}
