// Stand-in for the macOS framework type AppKit.NSWindow, headless: the further members the infrastructure views call.
namespace AppKit
{
	public partial class NSWindow
	{
		/// <summary>There is no screen here: one point is one pixel.</summary>
		public virtual nfloat BackingScaleFactor => 1;

		public NSResponder FirstResponder { get; private set; }

		public virtual bool MakeFirstResponder (NSResponder aResponder)
		{
			if (aResponder != null && !aResponder.BecomeFirstResponder ())
				return false;
			FirstResponder = aResponder;
			return true;
		}
	}
}
