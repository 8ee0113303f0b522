/*
 * Shows a rounded, layer-backed indicator with a centered label for a channel letter and a
 * background color that tracks a connect-detect status. View-model bindings push letter changes
 * into the label text and status changes into the layer color. Frame resizes shrink the label font
 * until the text fits. The label, colors and bindings are all gathered in one CompositeDisposable
 * that is released on disposal.
 */
using System;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.ConnectDetect;
using Velbebex.MVVM.Base;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.ConnectDetect;
using System.Reactive.Disposables;


namespace SerialDecodingViews
{
	public partial class ChannelIndicatorView : NSView
	{
		private readonly ConnectDetectChannelIndicatorViewModel viewModel;
		private readonly CompositeDisposable subscriptions;
		private readonly CGColor passedColor;
		private readonly CGColor failedColor;
		private readonly CGColor neutralColor;
		private readonly nfloat minimumFontSize;
		private readonly nfloat maximumFontSize;

		private readonly nfloat fontWeight;

		private ThemedTextField2 label;
		private CGSize availableSize;

		private void SetupView()
		{
			this.subscriptions.Add(this.passedColor);
			this.subscriptions.Add(this.failedColor);
			this.subscriptions.Add(this.neutralColor);
			base.TranslatesAutoresizingMaskIntoConstraints = false;
			base.WantsLayer = true;
			// Neutral is the starting color until OnStatusChanged sets another.
			this.Layer.BackgroundColor = this.neutralColor;
			this.Layer.CornerRadius = IndicatorStyle.CornerRadius;
			this.label = new ThemedTextField2
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				DrawsBackground = false,
				TextTheme = ThemeArgs.IndicatorText,
				Alignment = NSTextAlignment.Center,
				UsesSingleLineMode = true
			};
			this.subscriptions.Add(this.label);
			base.AddSubview(this.label);
			// Seeds the fitting bounds from the current frame, and SetFrameSize refreshes them
			// later.
			this.availableSize = base.Frame.Size;
		}

		/// <summary>
		/// Centers the label and caps its width and height at the view's, so it cannot grow past
		/// the indicator. SetupView must already have created the label.
		/// </summary>
		private void SetupConstraints()
		{
			NSLayoutConstraint[] array = new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(this.label, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1f, 0f),
				NSLayoutConstraint.Create(this.label, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1f, 0f),
				NSLayoutConstraint.Create(this.label, NSLayoutAttribute.Width, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Width, 1f, 0f),
				NSLayoutConstraint.Create(this.label, NSLayoutAttribute.Height, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Height, 1f, 0f)
			};
			base.AddConstraints(array);
		}

		/// <summary>
		/// Each binding goes into subscriptions, so Dispose detaches it along with everything else.
		/// </summary>
		private void SetupBindings()
		{
			this.subscriptions.Add(this.viewModel.AttachMethodUp(() => this.viewModel.ChannelLetter, new Action<char>(this.OnChannelLetterChanged)));
			this.subscriptions.Add(this.viewModel.AttachMethodUp(() => this.viewModel.Status, new Action<ChannelConnectDetectStatus>(this.OnStatusChanged)));
		}
		public override void SetFrameSize(CGSize newSize)
		{
			base.SetFrameSize(newSize);
			// Read back from Frame after the base call, so the stored size is the one the view
			// actually took.
			this.availableSize = base.Frame.Size;
			this.UpdateFontSize();
		}
		/// <summary>
		/// Steps the system font down one point at a time from maximumFontSize until the label text
		/// fits availableSize or the size reaches minimumFontSize. Example: with max 20, min 8 and
		/// text that first fits at 17, three steps run and 17 is used. Text that never fits ends at
		/// 8.
		/// </summary>
		private void UpdateFontSize()
		{
			nfloat num = this.maximumFontSize;
			NSStringAttributes attrs = new NSStringAttributes
			{
				Font = NSFont.SystemFontOfSize(num, this.fontWeight)
			};
			string str = this.label.StringValue;
			CGSize size = NSStringDrawing.StringSize(str, attrs);
			while ((size.Width > this.availableSize.Width || size.Height > this.availableSize.Height) && num > this.minimumFontSize)
			{
				num--;
				attrs.Font = NSFont.SystemFontOfSize(num, this.fontWeight);
				size = NSStringDrawing.StringSize(str, attrs);
			}
			this.label.Font = attrs.Font;
		}

		/// <summary>
		/// Only Passed and Failed get their own color, and every other status shows neutral.
		/// </summary>
		private CGColor GetStatusColor(ChannelConnectDetectStatus status)
		{
			CGColor result;
			if (status == ChannelConnectDetectStatus.Passed)
			{
				result = this.passedColor;
			}
			else
			{
				if (status == ChannelConnectDetectStatus.Failed)
				{
					result = this.failedColor;
				}
				else
				{
					result = this.neutralColor;
				}
			}
			return result;
		}

		protected override void Dispose(bool disposing)
		{
			// Managed resources are released only on explicit disposal, while base.Dispose runs in
			// both cases.
			if (disposing)
			{
				if (this.passedColor != null)
				{
					this.passedColor.Dispose();
				}
				if (this.failedColor != null)
				{
					this.failedColor.Dispose();
				}
				if (this.neutralColor != null)
				{
					this.neutralColor.Dispose();
				}
				this.subscriptions.Dispose();
			}
			base.Dispose(disposing);
		}

		private void OnChannelLetterChanged(char letter)
		{
			this.label.StringValue = letter.ToString();
		}

		private void OnStatusChanged(ChannelConnectDetectStatus status)
		{
			// Only the layer color changes here, and the text and font stay as they are.
			this.Layer.BackgroundColor = this.GetStatusColor(status);
		}
	}
}
