// Stand-in for the macOS framework type AppKit.NSLayoutAnchor, headless: an anchor makes the constraint it names; nothing is solved.
using Foundation;

namespace AppKit
{
	public partial class NSLayoutAnchor<AnchorType> : NSObject where AnchorType : NSObject
	{
		internal NSLayoutAnchor (NSView view, NSLayoutAttribute attribute)
		{
			View = view;
			Attribute = attribute;
		}

		internal NSView View { get; }

		internal NSLayoutAttribute Attribute { get; }

		public NSLayoutConstraint ConstraintEqualToAnchor (NSLayoutAnchor<AnchorType> anchor)
		{
			return ConstraintEqualToAnchor (anchor, 0);
		}

		public NSLayoutConstraint ConstraintEqualToAnchor (NSLayoutAnchor<AnchorType> anchor, nfloat constant)
		{
			return Make (NSLayoutRelation.Equal, anchor, constant);
		}

		public NSLayoutConstraint ConstraintGreaterThanOrEqualToAnchor (NSLayoutAnchor<AnchorType> anchor)
		{
			return Make (NSLayoutRelation.GreaterThanOrEqual, anchor, 0);
		}

		public NSLayoutConstraint ConstraintLessThanOrEqualToAnchor (NSLayoutAnchor<AnchorType> anchor)
		{
			return Make (NSLayoutRelation.LessThanOrEqual, anchor, 0);
		}

		internal NSLayoutConstraint Make (NSLayoutRelation relation, NSLayoutAnchor<AnchorType> anchor, nfloat constant)
		{
			return NSLayoutConstraint.Create (View, Attribute, relation, anchor?.View, anchor?.Attribute ?? NSLayoutAttribute.NoAttribute, 1, constant);
		}
	}
}
