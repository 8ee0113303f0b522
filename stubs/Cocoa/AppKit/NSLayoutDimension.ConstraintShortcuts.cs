// Stand-in for the macOS framework type AppKit.NSLayoutDimension, headless: the newer name of the constant constraint.
namespace AppKit
{
	public partial class NSLayoutDimension
	{
		public NSLayoutConstraint ConstraintEqualTo (nfloat constant)
		{
			return ConstraintEqualToConstant (constant);
		}

		public NSLayoutConstraint ConstraintGreaterThanOrEqualTo (nfloat constant)
		{
			return Make (NSLayoutRelation.GreaterThanOrEqual, null, constant);
		}
	}
}
