// Stand-in for the macOS framework type AppKit.NSView, headless: adding a subview with Add.
namespace AppKit
{
	public partial class NSView
	{
		/// <summary>
		/// Adds the view as a subview.
		/// </summary>
		public void Add (NSView view)
		{
			AddSubview (view);
		}
	}
}
