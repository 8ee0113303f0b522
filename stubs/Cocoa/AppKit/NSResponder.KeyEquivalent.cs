// Stand-in for the macOS framework type AppKit.NSResponder, headless: no key equivalent is handled unless a subclass does.
namespace AppKit
{
	public partial class NSResponder
	{
		public virtual bool PerformKeyEquivalent (NSEvent theEvent)
		{
			return false;
		}
	}
}
