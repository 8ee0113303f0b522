// Stand-in for the macOS framework type AppKit.NSProgressIndicator, headless: it holds its range and value.
using System;

namespace AppKit
{
	public partial class NSProgressIndicator : NSView
	{
		public NSProgressIndicator ()
		{
		}

		public virtual bool Indeterminate { get; set; } = true;

		public virtual double MinValue { get; set; }

		public virtual double MaxValue { get; set; } = 100;

		public virtual double DoubleValue { get; set; }
	}
}
