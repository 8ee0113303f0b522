// Stand-in for the macOS framework type AppKit.NSStackView, headless: visibility priorities held as hidden or shown.
namespace AppKit
{
	public partial class NSStackView
	{
		/// <summary>A priority of zero hides the view; any other shows it.</summary>
		public virtual void SetVisibilityPriority (int priority, NSView view)
		{
			view.Hidden = priority == 0;
		}
	}
}
