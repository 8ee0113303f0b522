// Stand-in for the macOS framework type AppKit.NSResponder, headless: the further event methods the views override.
namespace AppKit
{
	public partial class NSResponder
	{
		public virtual void MouseDragged (NSEvent theEvent)
		{
		}

		public virtual void MouseMoved (NSEvent theEvent)
		{
		}

		public virtual void ScrollWheel (NSEvent theEvent)
		{
		}

		public virtual void KeyDown (NSEvent theEvent)
		{
		}

		public virtual void KeyUp (NSEvent theEvent)
		{
		}

		public virtual bool AcceptsFirstResponder ()
		{
			return false;
		}

		public virtual bool BecomeFirstResponder ()
		{
			return true;
		}
	}
}
