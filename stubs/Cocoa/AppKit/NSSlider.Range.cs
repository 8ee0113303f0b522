// Stand-in for the macOS framework type AppKit.NSSlider, headless: its range, which holds the value within it.
using System;

namespace AppKit
{
	public partial class NSSlider
	{
		public virtual double MinValue { get; set; }

		public virtual double MaxValue { get; set; } = 1;

		public virtual NSSliderType SliderType { get; set; }

		public virtual nint IsVertical { get; set; }

		public override double DoubleValue {
			get => base.DoubleValue;
			set => base.DoubleValue = Math.Max (MinValue, Math.Min (MaxValue, value));
		}
	}
}
