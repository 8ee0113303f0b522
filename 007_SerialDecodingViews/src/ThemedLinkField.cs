using System;
using AppKit;
using Velbebex.MVVM.Cocoa;

namespace SerialDecodingViews
{
	/// <summary>
	/// A line of localised text that acts as a link: clicking it raises Clicked.
	/// </summary>
	public class ThemedLinkField : ThemedTextField2
	{
		private readonly IDisposable localisation;

		public event Action Clicked;

		public ThemedLinkField (string localisationKey)
		{
			Editable = false;
			Bezeled = false;
			Bordered = false;
			localisation = this.Localize (localisationKey);
		}

		public override void MouseDown (NSEvent theEvent)
		{
			Clicked?.Invoke ();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				localisation.Dispose ();
			base.Dispose (disposing);
		}
	}
}
