// Stand-in for the macOS framework type CoreAnimation.CALayer, headless: a layer holds its properties and sublayers.
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace CoreAnimation
{
	public partial class CALayer : NSObject
	{
		readonly List<CALayer> sublayers = new List<CALayer> ();
		readonly Dictionary<string, CAAnimation> animations = new Dictionary<string, CAAnimation> ();
		CALayer superLayer;

		public CGRect Frame { get; set; }

		public CGColor BackgroundColor { get; set; }

		public CGColor BorderColor { get; set; }

		public nfloat BorderWidth { get; set; }

		public nfloat CornerRadius { get; set; }

		/// <summary>
		/// Starts with no corners masked, unlike Core Animation, where all four are masked by
		/// default.
		/// </summary>
		public CACornerMask MaskedCorners { get; set; }

		public bool MasksToBounds { get; set; }

		public bool Opaque { get; set; }

		public float Opacity { get; set; } = 1;

		public CGColor ShadowColor { get; set; }

		public CGSize ShadowOffset { get; set; }

		public nfloat ShadowRadius { get; set; }

		public float ShadowOpacity { get; set; }

		public nfloat ContentsScale { get; set; } = 1;

		public CALayerDelegate Delegate { get; set; }

		public CALayer [] Sublayers => sublayers.ToArray ();

		public void AddSublayer (CALayer layer)
		{
			layer.superLayer?.sublayers.Remove (layer);
			sublayers.Add (layer);
			layer.superLayer = this;
		}

		public void AddAnimation (CAAnimation animation, string key)
		{
			// Keeps the animation itself and throws on a null key; Core Animation copies it and
			// accepts nil.
			animations [key] = animation;
		}

		public void RemoveAllAnimations ()
		{
			animations.Clear ();
		}

		// The animatable colours are read and written by key, as Core Animation does.
		public override NSObject ValueForKey (NSString key)
		{
			switch (key.ToString ()) {
			case "backgroundColor":
				return BackgroundColor;
			case "borderColor":
				return BorderColor;
			default:
				return base.ValueForKey (key);
			}
		}

		public override void SetValueForKey (NSObject value, NSString key)
		{
			switch (key.ToString ()) {
			case "backgroundColor":
				BackgroundColor = (CGColor) value;
				break;
			case "borderColor":
				BorderColor = (CGColor) value;
				break;
			default:
				base.SetValueForKey (value, key);
				break;
			}
		}
	}
}
