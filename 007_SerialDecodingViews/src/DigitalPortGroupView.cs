/*
 * Shows one digital port group as a fixed-size AppKit view: a transparent button holds the port
 * name on the left and the threshold text on the right, and scroll buttons around it step the
 * threshold down or up. The constructor builds the subviews and constraints, then binds them to
 * the view model, and only then calls Invalidate on it. Every binding, both labels and the scroll
 * buttons go into one CompositeDisposable, which Dispose releases. When the view model reports
 * that the group is not visible, the view hides itself and its height collapses to zero.
 */
using AppKit;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.DigitalChannels;
using System;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
	public class DigitalPortGroupView : NSView
	{
		#region fields
		/// <summary>
		/// Resolved from the IoC container when the field is initialised; it is used only for the
		/// text shown when no pins are enabled.
		/// </summary>
		private readonly Velbebex.MVVM.Resources.Localizer localizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");
		private readonly int width = (int)UpDownGroupMetrics.NormalWidth;
		private readonly int height = (int)UpDownGroupMetrics.NormalHeight;
		private readonly DigitalPortGroupViewModel viewModel;
		private NSButton button;
		private EllipsizedLabel portNameLabel;
		private EllipsizedLabel thresholdLabel;
		private ScrollButtons scrollButtons;
		/// <summary>
		/// Kept as a field so that OnIsVisibleChanged can switch its constant between the normal
		/// height and zero.
		/// </summary>
		private NSLayoutConstraint heightConstraint;
		private readonly CompositeDisposable disposables = new CompositeDisposable();
		#endregion

		public DigitalPortGroupView(DigitalPortGroupViewModel viewModel)
		{
			this.viewModel = viewModel;
			// CreateViews must run before Bind, because Bind reads scrollButtons, button and
			// portNameLabel, which are null until CreateViews assigns them.
			CreateViews();
			Bind();
			this.viewModel.Invalidate();
		}

		/// <summary>
		/// The normal metrics are cast to int before they are widened to float, so any fractional
		/// part is dropped.
		/// </summary>
		public override CoreGraphics.CGSize IntrinsicContentSize
		{
			get
			{
				return new CoreGraphics.CGSize((float)width, (float)height);
			}
		}
		private void CreateViews()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;
			this.button = new NSButton
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Transparent = true
			};
			this.button.AddSubview(this.thresholdLabel = CreateLabel(NSTextAlignment.Right, AppFonts.SystemFontSmall));
			this.button.AddSubview(this.portNameLabel = CreateLabel(NSTextAlignment.Left, AppFonts.SystemFontMedium));
			// The name label is pinned to the left inset and the threshold label to the right
			// inset. The paired less-or-equal and greater-or-equal constraints keep the name
			// label's right edge from passing the threshold label's left edge.
			this.button.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(this.portNameLabel, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this.button, NSLayoutAttribute.CenterY, 1f, 0f),
				NSLayoutConstraint.Create(this.portNameLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.button, NSLayoutAttribute.Left, 1f, SpacingMetrics.LeadingInset),
				NSLayoutConstraint.Create(this.portNameLabel, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this.thresholdLabel, NSLayoutAttribute.Left, 1f, 0f),
				NSLayoutConstraint.Create(this.thresholdLabel, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this.button, NSLayoutAttribute.CenterY, 1f, 0f),
				NSLayoutConstraint.Create(this.thresholdLabel, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, this.portNameLabel, NSLayoutAttribute.Right, 1f, 0f),
				NSLayoutConstraint.Create(this.thresholdLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.button, NSLayoutAttribute.Right, 1f, -SpacingMetrics.LeadingInset)
			});
			// The button is handed to ScrollButtons, and only ScrollButtons is added to this view,
			// pinned to all four of its edges.
			this.scrollButtons = new ScrollButtons(this.button, true)
			{
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			this.scrollButtons.ButtonWidth = (int)IndicatorStyle.CornerRadiusLarge;
			// The threshold changes only through the two button clicks, never through the scroll
			// wheel.
			this.scrollButtons.StepsOnScrollWheel = false;
			this.scrollButtons.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
			this.scrollButtons.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			base.AddSubview(this.scrollButtons);
			this.disposables.Add(this.scrollButtons);
			// Starts at the normal height; width is fixed by a separate constraint below.
			this.heightConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, height);
			this.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(this.scrollButtons, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
				NSLayoutConstraint.Create(this.scrollButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
				NSLayoutConstraint.Create(this.scrollButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f),
				NSLayoutConstraint.Create(this.scrollButtons, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, UpDownGroupMetrics.NormalWidth),
				this.heightConstraint
			});
		}
		private EllipsizedLabel CreateLabel(NSTextAlignment alignment, NSFont font)
		{
			EllipsizedLabel label = new EllipsizedLabel(font, (float)font.PointSize)
			{
				Alignment = alignment,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				UsesSingleLineMode = true,
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			label.TextColor = ThemeColorExtensions.ToNSColor(ThemeArgs.Darkest);
			// Labels are tracked here so that they are disposed together with the view.
			this.disposables.Add(label);
			return label;
		}
		private void Bind()
		{
			this.disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(this.scrollButtons.LeftButton, this.viewModel.DecrementThresholdCommand));
			this.disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(this.scrollButtons.RightButton, this.viewModel.IncrementThresholdCommand));
			// HasEnabledPins and PortThreshold both lead to UpdateThresholdText. Each handler
			// reads the other value from the view model, so a change to either one refreshes the
			// text.
			this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.HasEnabledPins, new Action<bool>(this.OnHasEnabledPinsChanged)));
			this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.PortThreshold, new Action<Velbebex.Common.Types.Engineering.EngineeringNumber>(this.OnPortThresholdChanged)));
			this.disposables.Add(this.button.AttachObserver(this.viewModel.OpenOptionsPanelCommand));
			this.disposables.Add(this.portNameLabel.AttachPropertyUp(this.viewModel, () => this.portNameLabel.StringValue, () => this.viewModel.PortName));
			this.disposables.Add(this.AttachMethodUp(this.viewModel, () => this.viewModel.IsVisible, new Action<bool>(this.OnIsVisibleChanged)));
		}
		private void OnPortThresholdChanged(IEngineeringNumber threshold)
		{
			this.UpdateThresholdText(this.viewModel.HasEnabledPins, threshold);
		}
		private void OnHasEnabledPinsChanged(bool hasEnabledPins)
		{
			this.UpdateThresholdText(hasEnabledPins, this.viewModel.PortThreshold);
		}
		private void UpdateThresholdText(bool hasEnabledPins, IEngineeringNumber threshold)
		{
			// When no pins are enabled, the localized Off text is shown whatever the threshold
			// value is.
			this.thresholdLabel.StringValue = (hasEnabledPins ? threshold.ToString(3, true, true) : this.localizer.GetString("CommonTerms.Off"));
		}
		private void OnIsVisibleChanged(bool isVisible)
		{
			// Setting Hidden alone would leave the view's layout space in place, so the height
			// constant is also set to zero below.
			base.Hidden = !isVisible;
			if (isVisible)
			{
				this.heightConstraint.Constant = height;
			}
			else
			{
				this.heightConstraint.Constant = 0f;
			}
			this.UpdateConstraints();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The bindings, labels and scroll buttons are released only on an explicit
				// dispose, not when the call comes from the finalizer.
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
