// Stand-in for the macOS framework type AppKit.NSBezierPath, headless: a path keeps its elements; stroking and filling draw nothing.
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSBezierPath : NSObject
	{
		readonly List<(NSBezierPathElement Kind, CGPoint [] Points)> elements = new List<(NSBezierPathElement, CGPoint [])> ();

		public static NSBezierPath FromRect (CGRect rect)
		{
			var path = new NSBezierPath ();
			path.MoveTo (rect.Location);
			path.LineTo (new CGPoint (rect.X + rect.Width, rect.Y));
			path.LineTo (new CGPoint (rect.X + rect.Width, rect.Y + rect.Height));
			path.LineTo (new CGPoint (rect.X, rect.Y + rect.Height));
			path.ClosePath ();
			return path;
		}

		/// <summary>The corners are kept square here: nothing is drawn, so only the outline's extent counts.</summary>
		public static NSBezierPath FromRoundedRect (CGRect rect, nfloat xRadius, nfloat yRadius)
		{
			return FromRect (rect);
		}

		public nfloat LineWidth { get; set; } = 1;

		public NSLineCapStyle LineCapStyle { get; set; }

		public NSLineJoinStyle LineJoinStyle { get; set; }

		public nint ElementCount => elements.Count;

		public NSBezierPathElement ElementAt (nint index, out CGPoint [] points)
		{
			var element = elements [(int) index];
			points = element.Points.ToArray ();
			return element.Kind;
		}

		public void MoveTo (CGPoint point)
		{
			elements.Add ((NSBezierPathElement.MoveTo, new [] { point }));
		}

		public void LineTo (CGPoint point)
		{
			elements.Add ((NSBezierPathElement.LineTo, new [] { point }));
		}

		public void CurveTo (CGPoint endPoint, CGPoint controlPoint1, CGPoint controlPoint2)
		{
			elements.Add ((NSBezierPathElement.CurveTo, new [] { controlPoint1, controlPoint2, endPoint }));
		}

		public void ClosePath ()
		{
			elements.Add ((NSBezierPathElement.ClosePath, new CGPoint [0]));
		}

		public void Append (NSBezierPath path)
		{
			elements.AddRange (path.elements);
		}

		/// <summary>Lines through the points, from a move to the first when the path is empty.</summary>
		public void Append (CGPoint [] points)
		{
			foreach (var point in points) {
				if (elements.Count == 0)
					MoveTo (point);
				else
					LineTo (point);
			}
		}

		public void RemoveAllPoints ()
		{
			elements.Clear ();
		}

		public void Stroke ()
		{
		}

		public void Fill ()
		{
		}
	}
}
