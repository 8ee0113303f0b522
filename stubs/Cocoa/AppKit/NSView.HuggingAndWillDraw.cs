// Stand-in for the macOS framework type AppKit.NSView, headless: nothing is drawn, so nothing calls ViewWillDraw; hugging priorities are held.
using System.Collections.Generic;

namespace AppKit
{
	public partial class NSView
	{
		private readonly Dictionary<NSLayoutConstraintOrientation, float> huggingPriorities = new Dictionary<NSLayoutConstraintOrientation, float> ();

		public virtual void ViewWillDraw ()
		{
		}

		/// <summary>Marks the whole view to be drawn again.</summary>
		public void SetNeedsDisplay ()
		{
			NeedsDisplay = true;
		}

		public virtual void SetContentHuggingPriorityForOrientation (float priority, NSLayoutConstraintOrientation orientation)
		{
			huggingPriorities[orientation] = priority;
		}
	}
}
