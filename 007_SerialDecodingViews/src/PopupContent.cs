/*
 * Draws a popup's title bar and turns clicks and mouse drags on it into requests. Each button
 * raises one of two events, chosen by the current lock or minimise state. Dragging reports the
 * pointer's offset from where the bar was grabbed. A click changes neither IsLocked nor
 * IsMinimized; whoever handles the request has to set them, and each of those setters refreshes
 * the buttons through UpdateButtons. The bar's height comes only from HeaderSize.
 */
using System;
using AppKit;
using CoreGraphics;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	/// <summary>
	/// The title bar of a popup window: its title and the lock, minimise and close buttons, which
	/// ask the window to do what they name.
	/// </summary>
	public partial class PopupContent : ThemedView
	{
		private readonly ThemedTextField2 titleField;
		private readonly ThemedButton3 lockButton;
		private readonly ThemedButton3 minimizeButton;
		private readonly ThemedButton3 closeButton;
		private readonly NSLayoutConstraint heightConstraint;
		private bool canLock;
		private bool isLocked;
		private bool canMinimize;
		private bool isMinimized;
		/// <summary>
		/// Pointer location in window coordinates, taken at MouseDown or at the last
		/// ResetGrabPoint; every drag offset is measured from it.
		/// </summary>
		private CGPoint grabPoint;
		/// <summary>
		/// Last location seen by MouseDragged, which ResetGrabPoint copies into grabPoint.
		/// </summary>
		private CGPoint dragPoint;

		public event Action CloseRequested;
		public event Action LockOnRequested;
		public event Action LockOffRequested;
		public event Action MinimizeRequested;
		public event Action RestoreRequested;
		public event Action Grabbed;
		public event Action Released;
		public event Action<nfloat, nfloat> Resized;

		public PopupContent()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;
			BackgroundTheme = ThemeArgs.PopupBackground;
			titleField = new ThemedTextField2 { TranslatesAutoresizingMaskIntoConstraints = false, Editable = false, Bezeled = false, Bordered = false, DrawsBackground = false, Font = AppFonts.SystemFontMedium };
			// The event is picked at click time: LockOffRequested while locked, LockOnRequested
			// otherwise; the same pattern drives the minimise button below.
			lockButton = MakeButton("IconsImages.lock_alpha_16x16", () => (IsLocked ? LockOffRequested : LockOnRequested)?.Invoke());
			minimizeButton = MakeButton("IconsImages.minimize_alpha_16x16", () => (IsMinimized ? RestoreRequested : MinimizeRequested)?.Invoke());
			closeButton = MakeButton("IconsImages.close_alpha_16x16", () => CloseRequested?.Invoke());
			AddSubview(titleField);
			// A height constraint with no second view and a constant of 0, so the bar has no
			// height until HeaderSize is set.
			heightConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 0);
			// The buttons are chained right to left from the right edge, 4 points apart. A hidden
			// button keeps its slot, so hiding minimise leaves a gap between lock and close.
			AddConstraints(
				heightConstraint,
				NSLayoutConstraint.Create(titleField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 4),
				NSLayoutConstraint.Create(titleField, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1, 0),
				NSLayoutConstraint.Create(closeButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -4),
				NSLayoutConstraint.Create(minimizeButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, closeButton, NSLayoutAttribute.Left, 1, -4),
				NSLayoutConstraint.Create(lockButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, minimizeButton, NSLayoutAttribute.Left, 1, -4));
			UpdateButtons();
		}

		public string Title
		{
			get => titleField.StringValue;
			// Null becomes the empty string.
			set => titleField.StringValue = value ?? string.Empty;
		}

		/// <summary>
		/// The bar's height; no title bar is zero high and shows nothing.
		/// </summary>
		public nfloat HeaderSize
		{
			get => heightConstraint.Constant;
			set
			{
				heightConstraint.Constant = value;
				// Zero or a negative size hides the bar; any positive size shows it again.
				Hidden = value <= 0;
			}
		}

		public bool CanLock
		{
			get => canLock;
			set { canLock = value; UpdateButtons(); }
		}

		public bool IsLocked
		{
			get => isLocked;
			set { isLocked = value; UpdateButtons(); }
		}

		public bool CanMinimize
		{
			get => canMinimize;
			set { canMinimize = value; UpdateButtons(); }
		}

		public bool IsMinimized
		{
			get => isMinimized;
			set { isMinimized = value; UpdateButtons(); }
		}

		public override void MouseDown(NSEvent theEvent)
		{
			grabPoint = theEvent.LocationInWindow;
			Grabbed?.Invoke();
		}

		public override void MouseUp(NSEvent theEvent)
		{
			Released?.Invoke();
		}

		/// <summary>
		/// Dragging the bar moves the window by the distance dragged since the last move; screen y
		/// grows upwards, the move's y downwards.
		/// </summary>
		public override void MouseDragged(NSEvent theEvent)
		{
			var at = theEvent.LocationInWindow;
			dragPoint = at;
			// The grab point does not move during a drag, so each value is the total offset from
			// it. Example: grabbed at (10, 50) and now at (15, 40), Resized gets (5, 10).
			Resized?.Invoke(at.X - grabPoint.X, grabPoint.Y - at.Y);
		}

		private ThemedButton3 MakeButton(string icon, Action clicked)
		{
			var button = new ThemedButton3
			{
				Title = "",
				IconName = icon,
				BorderWidth = 0,
				ImageSize = new CGSize(16, 16),
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			button.Clicked += (sender, e) => clicked();
			AddSubview(button);
			// Only vertical centring is set here; the constructor positions each button
			// horizontally.
			AddConstraint(NSLayoutConstraint.Create(button, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1, 0));
			return button;
		}

		private void UpdateButtons()
		{
			// Visibility follows canLock or canMinimize, and the toggle state follows isLocked or
			// isMinimized, so any of the four setters refreshes both.
			lockButton.Hidden = !canLock;
			lockButton.ApplyState(isLocked);
			minimizeButton.Hidden = !canMinimize;
			minimizeButton.ApplyState(isMinimized);
		}
	}
}
