// Stand-in for the macOS framework type AppKit.NSLayoutConstraint, headless: stored, never solved.
using Foundation;

namespace AppKit
{
	public partial class NSLayoutConstraint : NSObject
	{
		public NSLayoutConstraint ()
		{
		}

		public NSObject FirstItem { get; private set; }

		public NSLayoutAttribute FirstAttribute { get; private set; }

		public NSLayoutRelation Relation { get; private set; }

		public NSObject SecondItem { get; private set; }

		public NSLayoutAttribute SecondAttribute { get; private set; }

		public nfloat Multiplier { get; private set; }

		public virtual nfloat Constant { get; set; }

		/// <summary>
		/// This only stores the flag: unlike AppKit, activating adds the constraint to no view, and
		/// nothing is laid out.
		/// </summary>
		public virtual bool Active { get; set; }

		public virtual float Priority { get; set; } = 1000;

		public static NSLayoutConstraint Create (NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, NSObject view2, NSLayoutAttribute attribute2, nfloat multiplier, nfloat constant)
		{
			return new NSLayoutConstraint {
				FirstItem = view1,
				FirstAttribute = attribute1,
				Relation = relation,
				SecondItem = view2,
				SecondAttribute = attribute2,
				Multiplier = multiplier,
				Constant = constant
			};
		}

		public static NSLayoutConstraint Create (NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, nfloat multiplier, nfloat constant)
		{
			return Create (view1, attribute1, relation, null, NSLayoutAttribute.NoAttribute, multiplier, constant);
		}
	}
}
