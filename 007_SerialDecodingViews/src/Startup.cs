/*
 * Starts the Cocoa app by initializing AppKit, assigning an AppDelegate to the shared application,
 * then running its event loop.
 */
using System;

using AppKit;

namespace SerialDecodingViews
{
    static class Startup
    {
        static void Main (string[] args)
        {
            // Init must run before SharedApplication is read.
            NSApplication.Init ();
            NSApplication app = NSApplication.SharedApplication;
            app.Delegate = new AppDelegate ();

			app.Run ();
        }
    }
}
