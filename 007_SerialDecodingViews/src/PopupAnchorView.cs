using System;
using AppKit;
using CoreGraphics;
using Velbebex.Services.PopupService;

namespace SerialDecodingViews
{
	/// <summary>
	/// A resize handle on one edge or corner of a popup: a press, each drag step (the distance
	/// moved since the last one, y upwards) and the release are reported while it is enabled.
	/// </summary>
	public class PopupAnchorView : NSView
	{
		private CGPoint last;

		public PopupAnchorView(PopupRelation edge)
		{
			Edge = edge;
		}

		public event Action Pressed;
		public event Action Released;
		public event Action<CGSize> DragMoved;

		/// <summary>
		/// The edge or corner of the popup the handle resizes.
		/// </summary>
		public PopupRelation Edge { get; }

		public bool Enabled { get; set; } = true;

		public override void MouseDown(NSEvent theEvent)
		{
			if (!Enabled)
				return;
			last = theEvent.LocationInWindow;
			Pressed?.Invoke();
		}

		public override void MouseDragged(NSEvent theEvent)
		{
			if (!Enabled)
				return;
			var at = theEvent.LocationInWindow;
			DragMoved?.Invoke(new CGSize(at.X - last.X, at.Y - last.Y));
			last = at;
		}

		public override void MouseUp(NSEvent theEvent)
		{
			if (Enabled)
				Released?.Invoke();
		}
	}
}
