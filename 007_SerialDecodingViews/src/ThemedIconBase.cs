/*
 * Base for image views that show a named icon in a given state. Every setter stores its value and
 * calls RefreshIcon, which builds the effective state, asks the subclass's RenderImage for a
 * bitmap and assigns it to Image. An optional subscribe callback registers RefreshIcon for outside
 * change notices, and Dispose hands the same method to unsubscribe.
 */
using System;
using CoreGraphics;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	public abstract class ThemedIconBase : ImageView
	{
		private string iconName;
		private CGSize size;
		private bool highlighted;
		private ThemedIconState iconState;
		private Action<Action> unsubscribe;
		private Color? color;

		public string IconName
		{
			get
			{
				return iconName;
			}
			set
			{
				iconName = value;
				RefreshIcon();
			}
		}

		public ThemedIconState IconState
		{
			get
			{
				return iconState;
			}
			set
			{
				// Highlighted is stripped here so that flag comes only from the Highlighted
				// property, which RefreshIcon merges back in.
				iconState = value & ~ThemedIconState.Highlighted;
				RefreshIcon();
			}
		}

		public bool Highlighted
		{
			get
			{
				return highlighted;
			}
			set
			{
				highlighted = value;
				RefreshIcon();
			}
		}

		public Color? Tint
		{
			get
			{
				return color;
			}
			set
			{
				color = value;
				RefreshIcon();
			}
		}

		protected ThemedIconBase(Action<Action> subscribe, Action<Action> unsubscribe, string iconName, int width, int height)
		{
			this.iconName = iconName;
			size = new CGSize(width, height);
			iconState = ThemedIconState.Normal;
			highlighted = false;
			RefreshIcon();
			if (subscribe != null)
			{
				subscribe(RefreshIcon);
			}
			this.unsubscribe = unsubscribe;
		}

		public CGSize GetSize()
		{
			return new CGSize(size);
		}

		protected abstract CGImage RenderImage(string iconName, ThemedIconState state);

		protected void RefreshIcon()
		{
			ThemedIconState state = Highlighted ? (IconState | ThemedIconState.Highlighted) : IconState;
			// With a null or empty name, or a null render, the method returns early and the image
			// already shown stays.
			CGImage image = string.IsNullOrEmpty(iconName) ? null : RenderImage(iconName, state);
			if (image == null)
			{
				return;
			}
			// -1 marks a dimension taken from the image. If both are -1, a 64x128 image sets
			// 64x128. If only width is -1 and height is 32, width becomes 64 / (128 / 32) = 16.
			if (size.Width == (nfloat)(-1) && size.Height == (nfloat)(-1))
			{
				size.Width = (nfloat)image.Width;
				size.Height = (nfloat)image.Height;
			}
			if (size.Width == (nfloat)(-1) && size.Height != (nfloat)(-1))
			{
				size.Width = (nfloat)image.Width / ((nfloat)image.Height / size.Height);
			}
			if (size.Width != (nfloat)(-1) && size.Height == (nfloat)(-1))
			{
				size.Height = (nfloat)image.Height / ((nfloat)image.Width / size.Width);
			}
			base.Image = image;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && unsubscribe != null)
			{
				unsubscribe(RefreshIcon);
				unsubscribe = null;
			}
			base.Dispose(disposing);
		}
	}
}
