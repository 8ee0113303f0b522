/*
 * Reports a view's edges in screen coordinates for placing a popup, measuring vertical positions
 * from the top of the screen instead of AppKit's bottom-left origin.
 */
using AppKit;
using CoreGraphics;
using Velbebex.Services.PopupService;

namespace SerialDecodingViews
{
	public class PopupParentAnchor : IPopupParent
	{
		readonly NSView _view;


		public PopupParentAnchor(NSView view)
		{
			_view = view;
		}

		public NSView View => _view;

		public int Right
		{
			get
			{
				return Left + (int)_view.Frame.Width;
			}
		}

		public int Top
		{
			get
			{
				return Bottom - (int)_view.Frame.Height;
			}
		}

		public int Left
		{
			get
			{
				// With no window, Left and Bottom both fall back to 0, so Right becomes the view
				// width and Top its negated height.
				if (_view.Window == null)
				{
					return 0;
				}

				var viewRect = _view.Window.ConvertRectToScreen(new CGRect(_view.ConvertPointToView(new CGPoint(0, 0), null), new CGSize(12, 12)));
				return (int)viewRect.X;
			}
		}

		/// <summary>
		/// Example: on a screen 900 high, a view origin at screen Y 300 gives Bottom 600; Top is
		/// then 600 minus the view height.
		/// </summary>
		public int Bottom
		{
			get
			{
				if (_view.Window == null)
				{
					return 0;
				}

				var screenRect = _view.Window.Screen.Frame;
				var viewRect = _view.Window.ConvertRectToScreen(new CGRect(_view.ConvertPointToView(new CGPoint(0, 0), null), new CGSize(12, 12)));

				var bottom = screenRect.Height - viewRect.Y;
				return (int)bottom;
			}
		}
	}
}
