// Stand-in for the macOS framework type AppKit.NSMenu, headless: the members the MVVM menu items call.
namespace AppKit
{
	public partial class NSMenu
	{
		public virtual bool AutoEnablesItems { get; set; } = true;
	}
}
