// Stand-in for the macOS framework type AppKit.NSAppearance, headless: an appearance is its name.
using Foundation;

namespace AppKit
{
	public partial class NSAppearance : NSObject
	{
		public static readonly string NameVibrantDark = "NSAppearanceNameVibrantDark";

		public static readonly string NameVibrantLight = "NSAppearanceNameVibrantLight";

		private NSAppearance (string name)
		{
			Name = name;
		}

		public string Name { get; }

		public static NSAppearance GetAppearance (string name)
		{
			return new NSAppearance (name);
		}
	}
}
