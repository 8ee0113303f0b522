// Stand-in for the macOS framework type AppKit.NSMenuItem, headless: the members the MVVM menu items call.
namespace AppKit
{
	public partial class NSMenuItem
	{
		public virtual NSEventModifierMask KeyEquivalentModifierMask { get; set; } = NSEventModifierMask.CommandKeyMask;
	}
}
