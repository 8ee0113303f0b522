/*
 * Fixed-size view holding a single themed button that fills it and forwards clicks to a
 * caller-supplied handler, adding the color given at construction. The button and an Unsubscribe
 * action are gathered in one composite disposable that is released when the view is disposed.
 * Enabled reads and writes the button's bordered state.
 */
using System;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Drawing;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
	public class ThemedLabelView : NSView
	{
		// Fields.
		private ThemedButton3 button;
		private readonly CompositeDisposable disposables;
		private readonly Action<object, EventArgs, Color> clickHandler;
		private readonly Color hostColor;

		public ThemedLabelView (Color color, Action<object, EventArgs, Color> clickHandler)
		{
			this.disposables = new CompositeDisposable ();

			// Layout then comes only from the explicit constraints added in CreateButton.
			TranslatesAutoresizingMaskIntoConstraints = false;

			this.hostColor = color;
			this.clickHandler = clickHandler;

			// Must run before the next lines, which use the button field that CreateButton
			// assigns.
			this.CreateButton ();

			button.FocusColor = ThemeColorExtensions.ToCGColorFromColor (color);
			button.Clicked += this.OnButtonClicked;
			// Runs Unsubscribe when the composite is disposed.
			this.disposables.Add (Disposable.Create (this.Unsubscribe));
		}

		private void OnButtonClicked(object sender, EventArgs e) {
			Action<object, EventArgs, Color> mouseUpReleasedHandler = this.clickHandler;
			// With no handler supplied, clicks are ignored.
			if (mouseUpReleasedHandler == null) {
				return;
			}

			mouseUpReleasedHandler (sender, e, this.hostColor);
		}

		private void CreateButton(){
			this.button = new ThemedButton3 {
				Spacing = 3,
				TranslatesAutoresizingMaskIntoConstraints = false,
				Title = "",
				IsCompact = false,
				TextPadding = ConstantTable.c (14),
				TruncatesTail = false,
				LineBreakMode = NSLineBreakMode.TruncatingMiddle
			};

			this.button.Title = "";
			this.AddSubview (this.button);

			this.disposables.Add (this.button);

			// Pins the button to all four edges and gives this view a width and height from the
			// same table value, so the view is square.
			this.AddConstraints (new [] {
				NSLayoutConstraint.Create (this.button, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create (this.button, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create (this.button, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create (this.button, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create (this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a (41)),
				NSLayoutConstraint.Create (this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a (41)) });
		}

		public bool Enabled{
			get {
				// Reports the button's Bordered flag, not whether the button accepts input.
				return button.Bordered;
			} 
			set {
				button.Bordered = value;
			}
		}



		public Color HostColor {
			get {
				return this.hostColor;
			}
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing) {
				// Disposes the button and runs Unsubscribe, both held in the composite.
				this.disposables.Dispose ();
			}

			base.Dispose (disposing);
		}

		private  void Unsubscribe () {
			((NSControl)button).Activated -= this.OnButtonClicked;
		}


	}
}
