// Stand-in for the macOS framework type AppKit.NSStackView, headless: alignment and spacing rules held, not applied.
namespace AppKit
{
	public partial class NSStackView
	{
		public virtual NSLayoutAttribute Alignment { get; set; }

		public virtual bool DetachesHiddenViews { get; set; } = true;

		public virtual bool HasEqualSpacing { get; set; }

		/// <summary>The view stops being arranged but stays a subview, as in AppKit.</summary>
		public virtual void RemoveArrangedSubview (NSView view)
		{
			arrangedSubviews.Remove (view);
		}
	}
}
