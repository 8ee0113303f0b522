// Stand-in for the macOS framework type AppKit.NSControl, headless: its control size, line break mode and numeric values.
namespace AppKit
{
	public partial class NSControl
	{
		public virtual NSControlSize ControlSize { get; set; }

		public virtual NSLineBreakMode LineBreakMode {
			get => Cell.LineBreakMode;
			set => Cell.LineBreakMode = value;
		}

		public virtual double DoubleValue { get; set; }

		/// <summary>Held as the double value, so values the code gives in double are kept whole.</summary>
		public virtual double FloatValue {
			get => DoubleValue;
			set => DoubleValue = value;
		}
	}
}
