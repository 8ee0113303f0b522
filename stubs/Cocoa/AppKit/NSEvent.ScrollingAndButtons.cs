// Stand-in for the macOS framework type AppKit.NSEvent, headless: the host sends no scroll events and holds no button down.
namespace AppKit
{
	public partial class NSEvent
	{
		public nfloat ScrollingDeltaY { get; }

		public string Characters { get; }

		/// <summary>The host presses no mouse button between its clicks.</summary>
		public static nuint CurrentPressedMouseButtons => 0;
	}
}
