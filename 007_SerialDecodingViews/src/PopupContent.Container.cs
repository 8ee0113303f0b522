using System;
using AppKit;

namespace SerialDecodingViews
{
	/// <summary>
	/// The title bar as a PopupContainer uses it: the container adds its handlers to the callbacks
	/// and may call them itself (CollapseRequested collapses it).
	/// </summary>
	public partial class PopupContent
	{
		/// <summary>Close asked.</summary>
		public Action Closing;

		/// <summary>The bar dragged by (x, y downwards) since the last move.</summary>
		public Action<nfloat, nfloat> Dragged;

		/// <summary>Minimise asked: the container shrinks to its bar.</summary>
		public Action Minimized;

		/// <summary>Collapse.</summary>
		public Action CollapseRequested;

		/// <summary>Restore asked.</summary>
		public Action Restored;

		/// <summary>
		/// A bar showing the close, lock and minimise buttons as asked.
		/// </summary>
		public PopupContent(bool canClose, bool canLock, bool canMinimize) : this()
		{
			closeButton.Hidden = !canClose;
			CanLock = canLock;
			CanMinimize = canMinimize;
			CloseRequested += () => Closing?.Invoke();
			Resized += (x, y) => Dragged?.Invoke(x, y);
			MinimizeRequested += () =>
			{
				IsMinimized = true;
				Minimized?.Invoke();
			};
			RestoreRequested += () =>
			{
				IsMinimized = false;
				Restored?.Invoke();
			};
			Grabbed += () => IsGrabbed = true;
			Released += () => IsGrabbed = false;
		}

		/// <summary>Held while the bar is grabbed.</summary>
		public bool IsGrabbed { get; private set; }

		public bool IsBordered { get; set; }

		public bool IsDimmed { get; private set; }

		public bool IsBlurred { get; set; }

		public bool IsModal { get; set; }

		public nfloat Width => Frame.Width;

		/// <summary>
		/// The container has moved under the pointer: later drags count from where it is now.
		/// </summary>
		public void ResetGrabPoint()
		{
			grabPoint = dragPoint;
		}
	}
}
