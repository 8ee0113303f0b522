// Stand-in for the macOS framework type AppKit.NSControl, headless: nothing is measured, so sizing to fit keeps the frame.
namespace AppKit
{
	public partial class NSControl
	{
		public virtual void SizeToFit ()
		{
		}
	}
}
