// Stand-in for the macOS framework type AppKit.NSStackView, headless: a visibility priority given as a number.
namespace AppKit
{
	public partial class NSStackView
	{
		/// <summary>
		/// Sets the view's visibility priority given as a number, as the framework takes it.
		/// </summary>
		public virtual void SetVisibilityPriority (float priority, NSView view)
		{
			SetVisibilityPriority ((NSStackViewVisibilityPriority)(int)priority, view);
		}
	}
}
