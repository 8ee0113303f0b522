// Stand-in for the macOS framework type AppKit.NSModalResponse, headless.
namespace AppKit
{
	public enum NSModalResponse : long
	{
		OK = 1,
		Cancel = 0,
		Stop = -1000,
		Abort = -1001,
		Continue = -1002
	}
}
