// Stand-in for the macOS framework type AppKit.NSView, headless: drawing subviews into the layer, and display.
namespace AppKit
{
	public partial class NSView
	{
		public virtual bool CanDrawSubviewsIntoLayer { get; set; }

		/// <summary>Nothing is drawn here.</summary>
		public virtual void Display ()
		{
		}
	}
}
