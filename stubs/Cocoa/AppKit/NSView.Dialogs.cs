// Stand-in for the macOS framework type AppKit.NSView, headless: the members the dialogs call.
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
