// Stand-in for the macOS framework type AppKit.NSView, headless: nothing is drawn, so removing without display is plain removal; a view is told when it is hidden.
namespace AppKit
{
	public partial class NSView
	{
		public virtual void ViewDidHide ()
		{
		}

		public void RemoveFromSuperviewWithoutNeedingDisplay ()
		{
			RemoveFromSuperview ();
		}
	}
}
