// Stand-in for the macOS framework type AppKit.NSLayoutAnchor, headless: the newer names of the equal constraints.
namespace AppKit
{
	public partial class NSLayoutAnchor<AnchorType>
	{
		public NSLayoutConstraint ConstraintEqualTo (NSLayoutAnchor<AnchorType> anchor)
		{
			return ConstraintEqualToAnchor (anchor);
		}

		public NSLayoutConstraint ConstraintEqualTo (NSLayoutAnchor<AnchorType> anchor, nfloat constant)
		{
			return ConstraintEqualToAnchor (anchor, constant);
		}
	}
}
