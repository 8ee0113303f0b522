using System;
using AppKit;

namespace SerialDecodingViews
{
	/// <summary>
	/// The title bar as a PopupContainer uses it: the container adds its handlers to the callbacks
	/// and may call them itself (i collapses it).
	/// </summary>
	public partial class PopupContent
	{
		/// <summary>Close asked.</summary>
		public Action d;

		/// <summary>The bar dragged by (x, y downwards) since the last move.</summary>
		public Action<nfloat, nfloat> a;

		/// <summary>Minimise asked: the container shrinks to its bar.</summary>
		public Action g;

		/// <summary>Collapse.</summary>
		public Action i;

		/// <summary>Restore asked.</summary>
		public Action h;

		/// <summary>
		/// A bar showing the close, lock and minimise buttons as asked.
		/// </summary>
		public PopupContent(bool canClose, bool canLock, bool canMinimize) : this()
		{
			closeButton.Hidden = !canClose;
			CanLock = canLock;
			CanMinimize = canMinimize;
			CloseRequested += () => d?.Invoke();
			Resized += (x, y) => a?.Invoke(x, y);
			MinimizeRequested += () =>
			{
				IsMinimized = true;
				g?.Invoke();
			};
			RestoreRequested += () =>
			{
				IsMinimized = false;
				h?.Invoke();
			};
			Grabbed += () => u = true;
			Released += () => u = false;
		}

		public string n { get => Title; set => Title = value; }

		public nfloat o { get => HeaderSize; set => HeaderSize = value; }

		/// <summary>Pinned, shown as locked.</summary>
		public bool s { get => IsLocked; set => IsLocked = value; }

		/// <summary>Flipped: shrunk to the bar, shown as minimised.</summary>
		public bool j { get => IsMinimized; set => IsMinimized = value; }

		/// <summary>Held while the bar is grabbed.</summary>
		public bool u { get; private set; }

		public bool t { get; set; }

		public bool k { get; private set; }

		public bool l { get; set; }

		public bool q { get; set; }

		public nfloat p => Frame.Width;

		/// <summary>
		/// The container has moved under the pointer: later drags count from where it is now.
		/// </summary>
		public void m()
		{
			grabPoint = dragPoint;
		}
	}
}
