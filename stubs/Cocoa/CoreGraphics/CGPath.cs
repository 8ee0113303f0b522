// Stand-in for the macOS framework type CoreGraphics.CGPath, headless: it keeps its points.
using System.Collections.Generic;

namespace CoreGraphics
{
	public partial class CGPath
	{
		readonly List<CGPoint> points = new List<CGPoint> ();

		public void MoveToPoint (CGPoint point)
		{
			points.Add (point);
		}

		public void AddLineToPoint (CGPoint point)
		{
			points.Add (point);
		}

		public void AddCurveToPoint (CGPoint control1, CGPoint control2, CGPoint point)
		{
			points.Add (control1);
			points.Add (control2);
			points.Add (point);
		}

		public void CloseSubpath ()
		{
		}
	}
}
