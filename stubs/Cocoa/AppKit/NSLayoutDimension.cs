// Stand-in for the macOS framework type AppKit.NSLayoutDimension, headless.
namespace AppKit
{
	public partial class NSLayoutDimension : NSLayoutAnchor<NSLayoutDimension>
	{
		internal NSLayoutDimension (NSView view, NSLayoutAttribute attribute) : base (view, attribute)
		{
		}

		public NSLayoutConstraint ConstraintEqualToConstant (nfloat constant)
		{
			return Make (NSLayoutRelation.Equal, null, constant);
		}
	}
}
