// Stand-in for the macOS framework type AppKit.NSWindowDepth, headless.
namespace AppKit
{
	public enum NSWindowDepth
	{
		TwentyfourBitRgb = 520,
		SixtyfourBitRgb = 528,
		OneHundredTwentyEightBitRgb = 544
	}
}
