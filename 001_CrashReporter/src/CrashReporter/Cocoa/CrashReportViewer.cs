/*
 * Builds the viewer's components first, then shows the title passed in.
 */
using AppKit;

namespace CrashReporter.Cocoa
{
	public partial class CrashReportViewer
	{
		public CrashReportViewer (string title)
		{
			InitializeComponents ();
			Title = title;
		}
	}
}
