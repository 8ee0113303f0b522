/*
 * Builds a compact channel summary tile inside a ScrollButtons control, showing the channel name
 * and range on the left and a right-aligned stack of status fields beside them. CreateLayout
 * creates and constrains every subview, and BindViewModel then connects those views to
 * ChannelGroupViewModel, so BindViewModel relies on CreateLayout having run first. Most status
 * fields get their text from Format* callbacks, which also set the field's visibility priority in
 * the stack so inactive settings drop out of the layout. The range label, probe field, name label
 * and colours are instead set by change handlers. Every binding, info field and the popover button
 * are collected in _disposables and released together in Dispose.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Converters;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.ChannelOptions;

namespace SerialDecodingViews
{
	public partial class ChannelGroupView : ScrollButtons
	{
		#region FIELDS
		/// <summary>
		/// Resolved once and shared by every instance; used to push probe name, channel name and
		/// availability updates onto the main thread.
		/// </summary>
		private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
		/// <summary>
		/// Margin applied to the panel button's left, the info stack's top and right, and its left
		/// edge.
		/// </summary>
		private readonly float _inset;
		/// <summary>
		/// _width and _height become fixed Equal constraints on the whole view at the end of
		/// CreateLayout.
		/// </summary>
		private readonly int _width;
		private readonly int _height;
		private readonly ChannelGroupViewModel _viewModel;

		private readonly Localizer _localizer;
		/// <summary>
		/// Owns the bindings, the info fields and the info button, so one Dispose call tears down
		/// everything this view subscribed to or created.
		/// </summary>
		private readonly CompositeDisposable _disposables;
		
		private NSButton _panelButton;
		private NSView _headerView;
		private EllipsizedLabel _channelNameLabel;
		private EllipsizedLabel _rangeLabel;
		private ThemedTextField2 _couplingField;
		private ThemedTextField2 _probeField;
		private ThemedTextField2 _probeModeField;
		private ThemedTextField2 _bandwidthFilterField;
		private ThemedTextField2 _offsetField;
		private ThemedTextField2 _dspField;
		private ThemedTextField2 _invertedField;
		private ThemedTextField2 _zeroOffsetField;
		private NSStackView _infoStack;
		private InfoPopoverButton _infoButton;
		#endregion
		
		/// <summary>
		/// Builds the view tree ContentView → panel button → (header with name and range, info
		/// stack), plus the info button overlaid on the stack.
		/// </summary>
		private void CreateLayout()
		{
			this.TranslatesAutoresizingMaskIntoConstraints = false;
			base.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			base.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
			this.CornerRadius = (nfloat)IndicatorStyle.CornerRadius;
			// The popover's message and icon come from ChannelUnavailableStatus as it stands at
			// this moment; the shown code does not update them later.
			this._infoButton = new InfoPopoverButton(ChannelUnavailableStatusConverter.GetMessageResourceId(this._viewModel.ChannelUnavailableStatus), ChannelUnavailableStatusConverter.GetIconResourceId(this._viewModel.ChannelUnavailableStatus))
			{
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			this._disposables.Add(this._infoButton);
			// Creation order here does not matter; the vertical order of the fields is set by the
			// AddView calls below.
			this._couplingField = this.CreateInfoField();
			this._probeField = this.CreateInfoField();
			this._probeModeField = this.CreateInfoField();
			this._bandwidthFilterField = this.CreateInfoField();
			this._dspField = this.CreateInfoField();
			this._offsetField = this.CreateInfoField();
			this._invertedField = this.CreateInfoField();
			this._zeroOffsetField = this.CreateInfoField();
			// Allows up to two lines, so a long range string wraps instead of being cut at once;
			// its height limit is set later in UpdateRange.
			this._rangeLabel = new EllipsizedLabel(AppFonts.SystemFontMedium, ConstantTable.c(14))
			{
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				UsesSingleLineMode = false,
				TranslatesAutoresizingMaskIntoConstraints = false,
				MaximumNumberOfLines = 2
			};
			// The name stays on one line and is shortened in the middle, capped at the same
			// ConstantTable.a(58) width that fixes the header column.
			this._channelNameLabel = new EllipsizedLabel(AppFonts.SystemFontMedium, (float)AppFonts.SystemFontExtraSmall.PointSize)
			{
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				UsesSingleLineMode = true,
				LineBreakMode = NSLineBreakMode.TruncatingMiddle,
				TruncateEnabled = true,
				TranslatesAutoresizingMaskIntoConstraints = false,
				MaxWidth = ConstantTable.a(58)
			};
			// With DetachesHiddenViews and top gravity, a field whose visibility priority is 0 is
			// removed from layout and the fields below move up to close the gap.
			this._infoStack = new NSStackView
			{
				Orientation = NSUserInterfaceLayoutOrientation.Vertical,
				Distribution = NSStackViewDistribution.GravityAreas,
				Spacing = 0,
				Alignment = NSLayoutAttribute.Right,
				TranslatesAutoresizingMaskIntoConstraints = false,
				DetachesHiddenViews = true
			};
			this._infoStack.AddView(this._couplingField, NSStackViewGravity.Top);
			this._infoStack.AddView(this._probeField, NSStackViewGravity.Top);
			this._infoStack.AddView(this._probeModeField, NSStackViewGravity.Top);
			this._infoStack.AddView(this._bandwidthFilterField, NSStackViewGravity.Top);
			this._infoStack.AddView(this._dspField, NSStackViewGravity.Top);
			this._infoStack.AddView(this._offsetField, NSStackViewGravity.Top);
			this._infoStack.AddView(this._invertedField, NSStackViewGravity.Top);
			this._infoStack.AddView(this._zeroOffsetField, NSStackViewGravity.Top);
			this._headerView = new NSView
			{
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			this._headerView.AddSubview(this._channelNameLabel);
			this._headerView.AddSubview(this._rangeLabel);
			// The name is pinned to the top and the range to the bottom; the LessThanOrEqual link
			// only keeps the name above the range and leaves any spare height between them.
			this._headerView.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(this._channelNameLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._headerView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(this._channelNameLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._headerView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(this._channelNameLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._headerView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(this._channelNameLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, this._rangeLabel, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(this._rangeLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._headerView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(this._rangeLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._headerView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(this._rangeLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._headerView, NSLayoutAttribute.Bottom, 1, 0)
			});
			this._panelButton = new NSButton
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Transparent = true
			};
			this._panelButton.AddSubview(this._headerView);
			this._panelButton.AddSubview(this._infoStack);
			// The header is a fixed-width left column and the info stack fills the rest of the
			// button. Top and bottom offsets (3 and -2) differ from the inset used on the stack's
			// top.
			this._panelButton.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(this._headerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._panelButton, NSLayoutAttribute.Top, 1, 3),
				NSLayoutConstraint.Create(this._headerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._panelButton, NSLayoutAttribute.Left, 1, this._inset),
				NSLayoutConstraint.Create(this._headerView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._panelButton, NSLayoutAttribute.Bottom, 1, -2),
				NSLayoutConstraint.Create(this._headerView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(58)),
				NSLayoutConstraint.Create(this._infoStack, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._panelButton, NSLayoutAttribute.Top, 1, this._inset),
				NSLayoutConstraint.Create(this._infoStack, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._headerView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(this._infoStack, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._panelButton, NSLayoutAttribute.Right, 1, -this._inset),
				NSLayoutConstraint.Create(this._infoStack, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._panelButton, NSLayoutAttribute.Bottom, 1, -2)
			});
			// The info button sits in ContentView rather than the panel button, aligned to the
			// stack's top-left and at least as wide as the stack, so it covers the stack area.
			base.ContentView.AddSubview(this._infoButton);
			base.ContentView.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(this._infoButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._infoStack, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(this._infoButton, NSLayoutAttribute.Bottom, NSLayoutRelation.GreaterThanOrEqual, this._infoStack, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(this._infoButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._infoStack, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(this._infoButton, NSLayoutAttribute.Right, NSLayoutRelation.GreaterThanOrEqual, this._infoStack, NSLayoutAttribute.Right, 1, 0)
			});
			this.AddToContainer(this._panelButton);
			this.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, this._width),
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, this._height)
			});
		}
		
		/// <summary>
		/// Managed resources are released only on an explicit dispose; base cleanup runs afterwards
		/// in both paths.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this._disposables.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Each Localize call watches the listed properties and calls the formatter with their
		/// values in the same order. For example, FormatDspState receives args[0] =
		/// IsResEnhanceEnabled and args[1] = IsFilterEnabled.
		/// </summary>
		private void BindViewModel()
		{
			this._disposables.Add(this._dspField.Localize(() => this._dspField.StringValue, this._viewModel, new Expression<Func<object>>[]
			{
				() => this._viewModel.IsResEnhanceEnabled,
				() => this._viewModel.IsFilterEnabled
			}, new Func<object[], string>(this.FormatDspState)));
			this._disposables.Add(this._couplingField.Localize(() => this._couplingField.StringValue, this._viewModel, new Expression<Func<object>>[]
			{
				() => this._viewModel.Coupling
			}, new Func<object[], string>(this.FormatCoupling)));
			this._disposables.Add(this._invertedField.Localize(() => this._invertedField.StringValue, this._viewModel, new Expression<Func<object>>[]
			{
				() => this._viewModel.IsDataInverted
			}, new Func<object[], string>(this.FormatDataInverted)));
			this._disposables.Add(this._zeroOffsetField.Localize(() => this._zeroOffsetField.StringValue, this._viewModel, new Expression<Func<object>>[]
			{
				() => this._viewModel.IsZeroOffsetActive
			}, new Func<object[], string>(this.FormatZeroOffset)));
			this._disposables.Add(this._offsetField.Localize(() => this._offsetField.StringValue, this._viewModel, new Expression<Func<object>>[]
			{
				() => this._viewModel.AnalogOffset
			}, new Func<object[], string>(this.FormatAnalogOffset)));
			this._disposables.Add(this._bandwidthFilterField.Localize(() => this._bandwidthFilterField.StringValue, this._viewModel, new Expression<Func<object>>[]
			{
				() => this._viewModel.IsBwFilterEnabled
			}, new Func<object[], string>(this.FormatBandwidthFilter)));
			this._disposables.Add(this._probeModeField.Localize(() => this._probeModeField.StringValue, this._viewModel, new Expression<Func<object>>[]
			{
				() => this._viewModel.VelbebexConnectProbe,
				() => this._viewModel.ProbeIsVelbebexConnect
			}, new Func<object[], string>(this.FormatProbeMode)));
			// The range label is set by hand rather than through Localize, so a culture change has
			// to rebuild its text explicitly.
			this._disposables.Add(this._localizer.CultureChanged.Subscribe(new Action<CultureInfo>(this.OnCultureChanged)));
			this._disposables.Add(this._viewModel.AttachMethodUp(() => this._viewModel.IsEnabled, new Action<bool>(this.OnIsEnabledChanged)));
			this._disposables.Add(this._viewModel.AttachMethodUp(() => this._viewModel.CurrentRange, new Action<Range<EngineeringNumber>>(this.UpdateRange)));
			this._disposables.Add(this._viewModel.AttachMethodUp(() => this._viewModel.ProbeName, new Action<string>(this.OnProbeNameChanged)));
			this._disposables.Add(this._viewModel.AttachMethodUp(() => this._viewModel.ChannelName, new Action<string>(this.OnChannelNameChanged)));
			this._disposables.Add(this._viewModel.AttachMethodUp(() => this._viewModel.Color, new Action<Color>(this.OnColorChanged)));
			// The scroll arrows step through channels: right runs Next and left runs Previous.
			this._disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(base.RightButton, this._viewModel.Next));
			this._disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(base.LeftButton, this._viewModel.Previous));
			// Ties the view's IsHovered state to the view model's IsPanelOpen.
			this._disposables.Add(this.AttachPropertyUp<bool>(this._viewModel, () => this.IsHovered, () => this._viewModel.IsPanelOpen));
			// A click anywhere on the transparent panel button feeds ShowPanel.
			this._disposables.Add(this._panelButton.AttachObserver(this._viewModel.ShowPanel));
			this._disposables.Add(this._viewModel.AttachMethodUp(() => this._viewModel.IsChannelAvailable, new Action<bool>(this.OnChannelAvailabilityChanged)));
			this._disposables.Add(this._viewModel.AttachMethodUp(() => this._viewModel.HasInformationIcon, new Action<bool>(this.OnHasInformationIconChanged)));
		}

		/// <summary>
		/// Shows the popover button only while the view model reports an information icon.
		/// </summary>
		private void OnHasInformationIconChanged(bool visible)
		{
			((NSView)this._infoButton).Hidden = !visible;
		}
		
		/// <summary>
		/// An unavailable channel can't be clicked and its status stack is hidden; both changes run
		/// on the main thread.
		/// </summary>
		private void OnChannelAvailabilityChanged(bool visible)
		{
			Synchronizer.InvokeOnMainThread(delegate
			{
				this._panelButton.Enabled = visible;
				this._infoStack.Hidden = !visible;
			});
		}

		/// <summary>
		/// Picks the text before any layout check: "CommonTerms.Off" when the channel is disabled,
		/// otherwise the range's resource string, or null when the range is null.
		/// </summary>
		private void UpdateRange(Range<EngineeringNumber> r)
		{
			string text = this._localizer.GetString(this._viewModel.IsEnabled ? ((r != null) ? r.ToResourceString(1, true) : null) : "CommonTerms.Off");
			// While the header is still narrower than ConstantTable.c(34), for example before the
			// first layout pass, the label is left unchanged. A later culture, enable or range
			// change calls this method again.
			if (this._headerView.Frame.Width < ConstantTable.c(34))
			{
				return;
			}
			// The range may use the header height left below the name label, minus a 2-point gap.
			this._rangeLabel.MaxHeight = this._headerView.Frame.Height - ((NSView)this._channelNameLabel).Frame.Height - 2;
			this._rangeLabel.MaxWidth = this._headerView.Frame.Width;
			((NSControl)this._rangeLabel).StringValue = text;
		}
		
		/// <summary>
		/// Maps the coupling's integer value to a key. Value 1 and any value not listed (7, for
		/// example) both return Choice1Text.
		/// </summary>
		private string FormatCoupling(object[] args)
		{
			switch ((int)(Coupling)args[0])
			{
			case 0:
				return "Toolbars.ChannelCouplingChoice0Text";
			case 2:
				return "Toolbars.ChannelCouplingChoice2Text";
			case 3:
				return "Toolbars.ChannelCouplingChoice3Text";
			case 4:
				return "Toolbars.ChannelCouplingChoice4Text";
			case 5:
				return "Toolbars.ChannelCouplingChoice5Text";
			case 6:
				return "Toolbars.ChannelCouplingChoice6Text";
			default:
				return "Toolbars.ChannelCouplingChoice1Text";
			}
		}

		/// <summary>
		/// A priority of 0 hides the field and, with DetachesHiddenViews, removes it from the
		/// stack. Any true flag gets the ConstantTable.a(214) priority.
		/// </summary>
		private static float GetVisibilityPriority(bool visible)
		{
			if (!visible)
			{
				return 0f;
			}
			return ConstantTable.a(214);
		}

		/// <summary>
		/// Sets the field's priority as a side effect before returning text. When the data is not
		/// inverted, the field is detached and its text is empty.
		/// </summary>
		private string FormatDataInverted(object[] args)
		{
			bool flag = (bool)args[0];
			float priority = ChannelGroupView.GetVisibilityPriority(flag);
			this._infoStack.SetVisibilityPriority(priority, this._invertedField);
			if (!flag)
			{
				return string.Empty;
			}
			return "Channel.DataInverted";
		}
		
		/// <summary>
		/// Same pattern as FormatDataInverted: the zero-offset field appears only while zero offset
		/// is active.
		/// </summary>
		private string FormatZeroOffset(object[] args)
		{
			bool flag = (bool)args[0];
			float priority = ChannelGroupView.GetVisibilityPriority(flag);
			this._infoStack.SetVisibilityPriority(priority, this._zeroOffsetField);
			if (!flag)
			{
				return string.Empty;
			}
			return "Channel.Zero";
		}

		/// <summary>
		/// The offset field is visible only when StdFormMagnitude is non-zero. A zero offset gets
		/// priority 0 and "CommonTerms.Empty", even though the formatted string has already been
		/// computed.
		/// </summary>
		private string FormatAnalogOffset(object[] args)
		{
			EngineeringNumber engineeringNumber = args[0] as EngineeringNumber;
			bool flag = engineeringNumber.StdFormMagnitude != 0;
			float priority = ChannelGroupView.GetVisibilityPriority(flag);
			this._infoStack.SetVisibilityPriority(priority, this._offsetField);
			string result = engineeringNumber.ToResourceString(3, false);
			if (!flag)
			{
				return "CommonTerms.Empty";
			}
			return result;
		}
		
		/// <summary>
		/// A null or non-bool value counts as false. DSP is active if either flag is true: (true,
		/// null) shows the active text, while (false, false) sets priority 0, so the inactive text
		/// is assigned to a hidden field.
		/// </summary>
		private string FormatDspState(object[] args)
		{
			bool? flag = args[0] as bool?;
			bool? flag2 = args[1] as bool?;
			bool flag3 = flag.GetValueOrDefault() | flag2.GetValueOrDefault();
			float priority = ChannelGroupView.GetVisibilityPriority(flag3);
			this._infoStack.SetVisibilityPriority(priority, this._dspField);
			if (!flag3)
			{
				return "Channel.DSPInactive";
			}
			return "Channel.DSPActive";
		}
		
		/// <summary>
		/// Follows the DSP logic with a single flag; a null value leaves the field detached with
		/// the inactive text.
		/// </summary>
		private string FormatBandwidthFilter(object[] args)
		{
			bool? flag = args[0] as bool?;
			bool flag2 = flag.GetValueOrDefault();
			float priority = ChannelGroupView.GetVisibilityPriority(flag2);
			this._infoStack.SetVisibilityPriority(priority, this._bandwidthFilterField);
			if (!flag2)
			{
				return "Channel.BandwidthFilterInactive";
			}
			return "Channel.BandwidthFilterActive";
		}
		
		/// <summary>
		/// Every info field is styled identically, fixed at ConstantTable.a(15) in height, and
		/// registered for disposal along with the view.
		/// </summary>
		private ThemedTextField2 CreateInfoField()
		{
			ThemedTextField2 field = new ThemedTextField2
			{
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Right,
				UsesSingleLineMode = true,
				TextTheme = (ThemeArgs)ConstantTable.a(73),
				Font = AppFonts.SystemFontExtraSmall,
				LineBreakMode = NSLineBreakMode.TruncatingTail,
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			field.AddConstraint(NSLayoutConstraint.Create(field, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(15)));
			// Added before it is returned, so callers don't have to track the field's lifetime
			// themselves.
			this._disposables.Add(field);
			return field;
		}

		/// <summary>
		/// Recomputes the range from the view model's current value because the callback's argument
		/// does not carry it.
		/// </summary>
		private void OnCultureChanged(CultureInfo args)
		{
			this.UpdateRange(this._viewModel.CurrentRange);
		}
		
		/// <summary>
		/// The enabled state decides between the range text and "Off", so the range is redrawn
		/// whenever it changes.
		/// </summary>
		private void OnIsEnabledChanged(bool args)
		{
			this.UpdateRange(this._viewModel.CurrentRange);
		}
		
		/// <summary>
		/// The probe field is not localized; the name is shown exactly as the view model gives it.
		/// </summary>
		private void OnProbeNameChanged(string x)
		{
			Synchronizer.InvokeOnMainThread(delegate
			{
				((NSControl)this._probeField).StringValue = x;
			});
		}

		private void OnChannelNameChanged(string x)
		{
			Synchronizer.InvokeOnMainThread(delegate
			{
				((NSControl)this._channelNameLabel).StringValue = x;
			});
		}
			
		/// <summary>
		/// Reads Color from the view model instead of the argument and uses gray while the channel
		/// is unavailable. The name and range labels share the result.
		/// </summary>
		private void OnColorChanged(Color x)
		{
			NSColor nsColor = ValueConverters.ToNativeColor(this._viewModel.IsChannelAvailable ? this._viewModel.Color : Color.Gray);
			this._channelNameLabel.TextColor = nsColor;
			this._rangeLabel.TextColor = nsColor;
		}
	}
}
