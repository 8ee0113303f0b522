// Stand-in for the macOS framework type AppKit.NSLayoutAnchor, headless: inequality constraints with a constant.
namespace AppKit
{
	public partial class NSLayoutAnchor<AnchorType>
	{
		public NSLayoutConstraint ConstraintGreaterThanOrEqualToAnchor (NSLayoutAnchor<AnchorType> anchor, nfloat constant)
		{
			return Make (NSLayoutRelation.GreaterThanOrEqual, anchor, constant);
		}

		public NSLayoutConstraint ConstraintLessThanOrEqualToAnchor (NSLayoutAnchor<AnchorType> anchor, nfloat constant)
		{
			return Make (NSLayoutRelation.LessThanOrEqual, anchor, constant);
		}
	}
}
