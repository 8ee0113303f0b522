/*
 * Entry point that loads resources, initialises AppKit, then runs the Cocoa event loop.
 */
namespace Launcher
{
	static class Program
	{
		static void Main(string[] args)
		{
			CrashReporter.Common.Bootstrap.InitialiseResources();
			AppKit.NSApplication.Init();
			AppKit.NSApplication.Main(args);
		}
	}
}
