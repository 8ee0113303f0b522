/*
 * Converts an AppKit NSBezierPath into a CoreGraphics CGPath by walking its elements in index
 * order and replaying each one as the matching CGPath call, so subpaths and closes keep their
 * order.
 */
using AppKit;
using System;
using CoreGraphics;

namespace SerialDecodingViews
{
        public static class BezierPathExtensions
        {
			public static CGPath ToCGPath(this NSBezierPath nsBezierPath)
			{
				CGPath path = new CGPath ();
				nint i = 0;
				NSBezierPathElement element;
				CGPoint[] points;

				while (i < nsBezierPath.ElementCount) {
					element = nsBezierPath.ElementAt (i, out points);
					switch (element) {
					case NSBezierPathElement.MoveTo:
						path.MoveToPoint (points [0]);
						break;

					case NSBezierPathElement.LineTo:
						path.AddLineToPoint (points [0]);
						break;

					case NSBezierPathElement.CurveTo:
						// CurveTo yields two control points followed by the end point, the order
						// AddCurveToPoint takes; element kinds without a case are skipped.
						path.AddCurveToPoint (points [0], points [1], points [2]);
						break;

					case NSBezierPathElement.ClosePath:
						path.CloseSubpath ();
						break;
					}
					i += 1;
				}
				return path;
			}
        }
}
