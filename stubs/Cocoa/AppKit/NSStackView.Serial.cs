// Stand-in for the macOS framework type AppKit.NSStackView, headless.
namespace AppKit
{
	public partial class NSStackView
	{
		/// <summary>The view stops being arranged and leaves the stack, as in AppKit.</summary>
		public virtual void RemoveView (NSView view)
		{
			RemoveArrangedSubview (view);
			view.RemoveFromSuperview ();
		}
	}
}
