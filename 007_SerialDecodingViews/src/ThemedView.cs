/*
 * Gives a layer-backed view background and border colors that follow the application theme. The
 * constructor subscribes OnThemeChanged to the theme stream, and every property setter also calls
 * it. OnThemeChanged turns the three stored ThemeArgs into CGColors, then posts
 * TryUpdateBackground to the main thread. That method writes the colors to the layer, gated by two
 * flags. Dispose ends the subscription.
 */
using System;
using System.Threading;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	public class ThemedView : NSView
	{
		/// <summary>
		/// The add and remove accessors retry a compare-exchange until no other thread has replaced
		/// the field between the read and the swap, so concurrent subscribers cannot drop each
		/// other's handlers.
		/// </summary>
		public event Action<CGSize> FrameSizeChanged
		{
			add
			{
				Action<CGSize> action = this._sizeChanged;
				Action<CGSize> action2;
				do
				{
					action2 = action;
					Action<CGSize> value2 = (Action<CGSize>)Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange<Action<CGSize>>(ref this._sizeChanged, value2, action2);
				}
				while (action != action2);
			}
			remove
			{
				Action<CGSize> action = this._sizeChanged;
				Action<CGSize> action2;
				do
				{
					action2 = action;
					Action<CGSize> value2 = (Action<CGSize>)Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange<Action<CGSize>>(ref this._sizeChanged, value2, action2);
				}
				while (action != action2);
			}
		}

		/// <summary>
		/// The theme subscription is kept in _disposable and released in Dispose.
		/// </summary>
		public ThemedView()
		{
			this.WantsLayer = ConstantTable.a(3) != 0;
			this._disposable = Velbebex.Services.Themes.Theme.ThemeChanged.Subscribe(new Action<Theme>(this.OnThemeChanged));
		}

		/// <summary>
		/// The handlers run before the base call applies the new size.
		/// </summary>
		public override void SetFrameSize(CGSize newSize)
		{
			Action<CGSize> sizeChanged = this._sizeChanged;
			if (sizeChanged != null)
			{
				sizeChanged(newSize);
			}
			base.SetFrameSize(newSize);
		}

		/// <summary>
		/// The getter reads _isFocus, which decides whether TryUpdateBackground writes the border
		/// color.
		/// </summary>
		public bool DrawsBorder
		{
			get
			{
				return this._isFocus;
			}
			set
			{
				this._isFocus = value;
				this.OnThemeChanged(null);
			}
		}

		/// <summary>
		/// The getter reads _isHover, which decides whether TryUpdateBackground writes the
		/// background color.
		/// </summary>
		public bool DrawsBackground
		{
			get
			{
				return this._isHover;
			}
			set
			{
				this._isHover = value;
				this.OnThemeChanged(null);
			}
		}

		public ThemeArgs BorderTheme
		{
			get
			{
				return this._focusBackground;
			}
			set
			{
				this._focusBackground = value;
				// Assigning a border theme also sets _isFocus from ConstantTable.a(3), the flag
				// DrawsBorder exposes.
				this._isFocus = ConstantTable.a(3) != 0;
				this.OnThemeChanged(null);
			}
		}

		protected bool IsHovered
		{
			get
			{
				return this._hover;
			}
			set
			{
				this._hover = value;
				this.OnThemeChanged(null);
			}
		}

		protected ThemeArgs HoverBackgroundTheme
		{
			get
			{
				return this._hoverBackground;
			}
			set
			{
				this._hoverBackground = value;
				// Assigning either background theme also sets _isHover from ConstantTable.a(3).
				this._isHover = ConstantTable.a(3) != 0;
				this.OnThemeChanged(null);
			}
		}

		public ThemeArgs BackgroundTheme
		{
			get
			{
				return this._unHoverBackground;
			}
			set
			{
				this._unHoverBackground = value;
				this._isHover = ConstantTable.a(3) != 0;
				this.OnThemeChanged(null);
			}
		}

		public nfloat BorderWidth
		{
			get
			{
				return this.Layer.BorderWidth;
			}
			set
			{
				this.Layer.BorderWidth = value;
			}
		}

		public nfloat CornerRadius
		{
			get
			{
				return this.Layer.CornerRadius;
			}
			set
			{
				this.Layer.CornerRadius = value;
			}
		}

		/// <summary>
		/// The appearance the view draws in, whatever its window's.
		/// </summary>
		public NSAppearance Theme
		{
			get
			{
				return this.Appearance;
			}
			set
			{
				this.Appearance = value;
			}
		}

		/// <summary>
		/// The argument is never read, which is why the setters pass null. The colors are converted
		/// on the calling thread, but only the layer write is sent to the main thread.
		/// </summary>
		protected void OnThemeChanged(Theme s)
		{
			this._unHoverBrushColor = ThemeColorExtensions.ToNSColor(this._unHoverBackground).CGColor;
			this._hoverBrushColor = ThemeColorExtensions.ToNSColor(this._hoverBackground).CGColor;
			this._focusBrushColor = ThemeColorExtensions.ToNSColor(this._focusBackground).CGColor;
			this._synchronizer.InvokeOnMainThread(new Action(this.TryUpdateBackground));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				IDisposable disposable = this._disposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// If the layer is null, nothing is written. If a flag is false, its layer color is left as
		/// it was, not cleared.
		/// </summary>
		private void TryUpdateBackground()
		{
			if (this.Layer != null)
			{
				if (this._isHover)
				{
					this.Layer.BackgroundColor = (this._hover ? this._hoverBrushColor : this._unHoverBrushColor);
				}
				if (this._isFocus)
				{
					this.Layer.BorderColor = this._focusBrushColor;
				}
			}
		}

		private readonly IDisposable _disposable;

		/// <summary>
		/// Resolved once per instance when the field is initialized, before the constructor body
		/// runs.
		/// </summary>
		private readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");

		private Action<CGSize> _sizeChanged;

		private bool _isFocus;

		private bool _isHover;

		/// <summary>
		/// The fields start from ConstantTable entries, so the CGColors are valid before
		/// OnThemeChanged first runs.
		/// </summary>
		private CGColor _focusBrushColor = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.a(2)).CGColor;

		private ThemeArgs _focusBackground = (ThemeArgs)ConstantTable.a(2);

		private bool _hover;

		private CGColor _hoverBrushColor = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.a(10)).CGColor;

		private ThemeArgs _hoverBackground = (ThemeArgs)ConstantTable.a(10);

		private CGColor _unHoverBrushColor = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.a(10)).CGColor;

		private ThemeArgs _unHoverBackground = (ThemeArgs)ConstantTable.a(10);
	}
}
