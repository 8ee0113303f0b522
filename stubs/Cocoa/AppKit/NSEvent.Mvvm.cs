// Stand-in for the macOS framework type AppKit.NSEvent, headless: the key members the key extractor reads.
namespace AppKit
{
	public partial class NSEvent
	{
		public NSEventModifierMask ModifierFlags { get; }

		public string CharactersIgnoringModifiers { get; }

		public ushort KeyCode { get; }
	}
}
