// Stand-in for the macOS framework type AppKit.NSView, headless: nothing is drawn, so removing without display is plain removal.
namespace AppKit
{
	public partial class NSView
	{
		public void RemoveFromSuperviewWithoutNeedingDisplay ()
		{
			RemoveFromSuperview ();
		}
	}
}
