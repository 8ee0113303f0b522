// Stand-in for the macOS framework type AppKit.NSAppearance, headless: the light system appearance's name.
namespace AppKit
{
	public partial class NSAppearance
	{
		public static readonly string NameAqua = "NSAppearanceNameAqua";
	}
}
