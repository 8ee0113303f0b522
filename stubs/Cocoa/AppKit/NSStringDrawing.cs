// Stand-in for the macOS framework type AppKit.NSStringDrawing, headless: text is measured, not drawn, as if every character were half the font size wide and a line 1.2 times its size high.
using System;
using System.Linq;
using CoreGraphics;

namespace AppKit
{
	public static partial class NSStringDrawing
	{
		public static CGSize StringSize (this string text, NSStringAttributes attributes)
		{
			var pointSize = attributes?.Font?.PointSize ?? 12;
			var lines = (text ?? string.Empty).Split (new [] { "\r\n", "\n" }, StringSplitOptions.None);
			var longest = lines.Max (line => line.Length);
			return new CGSize (longest * pointSize / 2, lines.Length * pointSize * (nfloat) 1.2);
		}
	}
}
