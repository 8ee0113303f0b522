// Stand-in for the macOS framework type AppKit.NSLayoutAnchor, headless: inequality constraints under their short names, stored.
namespace AppKit
{
	public partial class NSLayoutAnchor<AnchorType>
	{
		public NSLayoutConstraint ConstraintGreaterThanOrEqualTo (NSLayoutAnchor<AnchorType> anchor)
		{
			return ConstraintGreaterThanOrEqualToAnchor (anchor);
		}

		public NSLayoutConstraint ConstraintLessThanOrEqualTo (NSLayoutAnchor<AnchorType> anchor)
		{
			return ConstraintLessThanOrEqualToAnchor (anchor);
		}
	}
}
