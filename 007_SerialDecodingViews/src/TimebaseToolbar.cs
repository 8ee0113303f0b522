/*
 * Builds a clickable toolbar tile that shows the timebase, sample count, sample rate and spectrum
 * bin count taken from a TimebaseToolbarViewModel, with the inherited left and right scroll
 * buttons bound to the view model's Previous and Next commands. The constructor first lays out
 * text fields inside a borderless button, then subscribes handlers to view-model property changes
 * and to culture changes, and only then calls Invalidate on the view model, so any notifications
 * it raises reach handlers that already exist. A click anywhere on the tile runs the ShowPanel
 * command, and ScopeIsSelected decides whether the scope labels or the spectrum labels are
 * visible. The subscriptions and seven of the text fields are collected in one CompositeDisposable
 * that Dispose releases.
 */
using System;
using System.Reactive.Disposables;
using System.Text;
using AppKit;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.Interfaces.Timebase;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering;
using Velbebex.Services.Themes;
using Velbebex.ViewModels;
using Velbebex.ViewModels.Toolbars;

namespace SerialDecodingViews
{
	/// <summary>
	/// Relies on the ScrollButtons base for LeftButton, RightButton, ButtonWidth, CornerRadius,
	/// IsHovered and the AddToContainer call that places the tile.
	/// </summary>
	public class TimebaseToolbar : ScrollButtons
	{

		/// <summary>
		/// Supplies every displayed value and command; the handlers below also read it directly
		/// when refreshing after a culture change.
		/// </summary>
		private readonly TimebaseToolbarViewModel _viewModel;
		
		#region localisation

		/// <summary>
		/// Resolved from the IoC container as the field is initialised, before the constructor body
		/// runs, so it is ready for both the string lookups and the CultureChanged subscription.
		/// </summary>
		private readonly Localizer _localizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

		#endregion
		
		/// <summary>
		/// Holds every binding subscription plus the text fields added in SetupView; it is disposed
		/// once, from Dispose(true).
		/// </summary>
		private readonly CompositeDisposable _disposable = new CompositeDisposable();

		private ThemedTextField2 _timebaseTitle;
		private ThemedTextField2 _spectrumTitle;
		private EllipsizedLabel _timebaseValue;
		private ThemedTextField2 _sampleRateTitle;
		private ThemedTextField2 _numSamplesTitle;
		private ThemedTextField2 _sampleRateValue;
		private ThemedTextField2 _sampleQuantityValue;
		private ThemedTextField2 _binsNumberTitle;
		private ThemedTextField2 _binsNumberValue;
		/// <summary>
		/// Borderless, title-less button that hosts all labels as subviews, so a click anywhere on
		/// the tile raises Activated; its Enabled state follows IsAvailable.
		/// </summary>
		private NSButton _clickProxy;

		/// <summary>
		/// SetupView must run before InitBindings, because the bindings write into the fields it
		/// creates.
		/// </summary>
		public TimebaseToolbar(TimebaseToolbarViewModel viewModel)
		{
			_viewModel = viewModel;
			
			SetupView();
			InitBindings();

			((ViewModelBase)_viewModel).Invalidate();
		}

		private void SetupView()
		{
			base.ButtonWidth = 20;
			this.CornerRadius = (nfloat)IndicatorStyle.CornerRadius;
			RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

			// Unlike the other labels this is an EllipsizedLabel with its colour set once from the
			// theme args, and its maximum width is tied to the timebase title in
			// OnSampleRateChanged.
			_timebaseValue        = CreateTextField(AppFonts.SystemFontLarge, NSTextAlignment.Left, (ThemeArgs)ConstantTable.GetInt(73));

			// The timebase and spectrum titles get identical constraints and share one slot;
			// OnScopeMethodChanged keeps exactly one of them visible.
			_timebaseTitle        = CreateText(AppFonts.SystemFontMedium, NSTextAlignment.Left, (ThemeArgs)ConstantTable.GetInt(131));
			_spectrumTitle        = CreateText(AppFonts.SystemFontMedium, NSTextAlignment.Left, (ThemeArgs)ConstantTable.GetInt(131));

			_sampleRateTitle      = CreateText(AppFonts.SystemFontExtraSmall, NSTextAlignment.Right, (ThemeArgs)ConstantTable.GetInt(131));
			_sampleRateValue      = CreateText(AppFonts.SystemFontExtraSmall, NSTextAlignment.Right, (ThemeArgs)ConstantTable.GetInt(73));
			_numSamplesTitle      = CreateText(AppFonts.SystemFontExtraSmall, NSTextAlignment.Right, (ThemeArgs)ConstantTable.GetInt(131));
			_sampleQuantityValue  = CreateText(AppFonts.SystemFontExtraSmall, NSTextAlignment.Right, (ThemeArgs)ConstantTable.GetInt(73));
			_binsNumberTitle      = CreateText(AppFonts.SystemFontExtraSmall, NSTextAlignment.Right, (ThemeArgs)ConstantTable.GetInt(131));
			_binsNumberValue      = CreateText(AppFonts.SystemFontExtraSmall, NSTextAlignment.Right, (ThemeArgs)ConstantTable.GetInt(73));

			_clickProxy = new NSButton
			{
				Enabled = true,
				Bordered = false,
				BezelStyle = NSBezelStyle.Rounded,
				Title = string.Empty,
				Alignment = NSTextAlignment.Center,
				TranslatesAutoresizingMaskIntoConstraints = false
			};

			// Adding the labels as subviews of the button lets the constraints below position them
			// relative to it.
			_clickProxy.AddSubview(_timebaseTitle);

			_clickProxy.AddSubview(_spectrumTitle);
			_clickProxy.AddSubview(_timebaseValue);

			_clickProxy.AddSubview(_numSamplesTitle);
			_clickProxy.AddSubview(_sampleQuantityValue);
			
			_clickProxy.AddSubview(_sampleRateTitle);
			_clickProxy.AddSubview(_sampleRateValue);

			_clickProxy.AddSubview(_binsNumberTitle);
			_clickProxy.AddSubview(_binsNumberValue);

			_disposable.Add(_sampleQuantityValue);
			_disposable.Add(_sampleRateValue);
			_disposable.Add(_numSamplesTitle);
			_disposable.Add(_sampleRateTitle);
			_disposable.Add(_timebaseTitle);
			_disposable.Add(_spectrumTitle);
			_disposable.Add(_timebaseValue);
			
			// Left half: both titles run from 5 points in from the left edge to the centre line,
			// with the timebase value pinned bottom-left. Right half: a right-aligned column whose
			// left edges must stay at or past the centre line plus an offset, holding the
			// sample-count title and value, then the rate title and value; the bins title and
			// value start at the same top as the sample-count pair and overlap it, and
			// OnScopeMethodChanged hides one pair of the two.
			_clickProxy.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(_timebaseTitle, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Top, 1.0f, 2),
				NSLayoutConstraint.Create(_timebaseTitle, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Left, 1.0f, 5),
				NSLayoutConstraint.Create(_timebaseTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.CenterX, 1.0f, 0),

				NSLayoutConstraint.Create(_spectrumTitle, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Top, 1.0f, 2),
				NSLayoutConstraint.Create(_spectrumTitle, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Left, 1.0f, 5),
				NSLayoutConstraint.Create(_spectrumTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.CenterX, 1.0f, 0),

				NSLayoutConstraint.Create(_timebaseValue, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Left, 1.0f, 5),
				NSLayoutConstraint.Create(_timebaseValue, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Bottom, 1.0f, ConstantTable.GetInt(99)),

				NSLayoutConstraint.Create(_numSamplesTitle, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Top, 1.0f, 3),
				NSLayoutConstraint.Create(_numSamplesTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Right, 1.0f, ConstantTable.GetInt(99)),
				NSLayoutConstraint.Create(_numSamplesTitle, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, _clickProxy, NSLayoutAttribute.CenterX, 1.0f, (nfloat)ConstantTable.GetFloat(22)),

				NSLayoutConstraint.Create(_sampleQuantityValue, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _numSamplesTitle, NSLayoutAttribute.Bottom, 1.0f, 0),
				NSLayoutConstraint.Create(_sampleQuantityValue, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Right, 1.0f, ConstantTable.GetInt(99)),
				NSLayoutConstraint.Create(_sampleQuantityValue, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, _clickProxy, NSLayoutAttribute.CenterX, 1.0f, (nfloat)ConstantTable.GetFloat(22)),

				NSLayoutConstraint.Create(_binsNumberTitle, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Top, 1.0f, 3),
				NSLayoutConstraint.Create(_binsNumberTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Right, 1.0f, ConstantTable.GetInt(99)),
				NSLayoutConstraint.Create(_binsNumberTitle, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, _clickProxy, NSLayoutAttribute.CenterX, 1.0f, (nfloat)ConstantTable.GetFloat(22)),

				NSLayoutConstraint.Create(_binsNumberValue, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _binsNumberTitle, NSLayoutAttribute.Bottom, 1.0f, 0),
				NSLayoutConstraint.Create(_binsNumberValue, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Right, 1.0f, ConstantTable.GetInt(99)),
				NSLayoutConstraint.Create(_binsNumberValue, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, _clickProxy, NSLayoutAttribute.CenterX, 1.0f, (nfloat)ConstantTable.GetFloat(22)),

				NSLayoutConstraint.Create(_sampleRateTitle, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _sampleQuantityValue, NSLayoutAttribute.Bottom, 1.0f, 0),
				NSLayoutConstraint.Create(_sampleRateTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Right, 1.0f, ConstantTable.GetInt(99)),
				NSLayoutConstraint.Create(_sampleRateTitle, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, _clickProxy, NSLayoutAttribute.CenterX, 1.0f, (nfloat)ConstantTable.GetFloat(22)),

				NSLayoutConstraint.Create(_sampleRateValue, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _sampleRateTitle, NSLayoutAttribute.Bottom, 1.0f, 0),
				NSLayoutConstraint.Create(_sampleRateValue, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _clickProxy, NSLayoutAttribute.Right, 1.0f, ConstantTable.GetInt(99)),
				NSLayoutConstraint.Create(_sampleRateValue, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, _clickProxy, NSLayoutAttribute.CenterX, 1.0f, (nfloat)ConstantTable.GetFloat(22))
			});

			// Hands the tile to the base class container; the width constraint below then fixes
			// the control's total width.
			AddToContainer(_clickProxy);
			TranslatesAutoresizingMaskIntoConstraints = false;

			// With no second item this constraint is a fixed width, not one relative to another
			// view.
			AddConstraint(NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, (nfloat)ConstantTable.GetFloat(55)));
		}

		void InitBindings()
		{
			// Each binding returns a disposable that is kept so Dispose can detach it from the
			// view model.
			_disposable.Add(this.AttachMethodUp(_viewModel, () => _viewModel.IsAvailable, OnIsUpChanged));
			_disposable.Add(this.AttachMethodUp(_viewModel, () => _viewModel.SampleMode, OnSampleModeChanged));
			_disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.ScopeIsSelected, OnScopeMethodChanged));
			_disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.IsUsingEts, OnIsUsingEtsChanged));
			_disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.SampleRate, OnSampleRateValueChanged));

			// Activated is a plain event rather than a disposable binding, so Dispose unhooks it
			// separately.
			_clickProxy.Activated += ShowPanel;

			_disposable.Add(_timebaseTitle.Localize("Toolbars.TimebaseLabel"));
			_disposable.Add(_spectrumTitle.Localize("Spectrum.SpectrumLabel"));

			_disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(LeftButton, _viewModel.Previous));
			_disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(RightButton, _viewModel.Next));

			// DisplayValue and Current both feed the same handler, so the timebase label shows
			// whichever of them changed last.
			_disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.DisplayValue, OnSampleRateChanged));
			_disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.Current, OnSampleRateChanged));

			// Localized strings are looked up only when a value changes, so a culture change
			// re-runs UpdateValues to look them up again in the new culture.
			_disposable.Add(_localizer.CultureChanged.Subscribe(OnCultureChanged));

			// IsHovered is bound to IsPanelOpen in one direction, from the view model into this
			// control.
			_disposable.Add(NSObjectBindingExtensions.AttachPropertyUp(this, _viewModel, () => IsHovered, () => _viewModel.IsPanelOpen));

			// The sample-count and bins titles are localized once here; their values come from the
			// handlers bound next.
			_disposable.Add(_numSamplesTitle.Localize("PropertiesSheet.NumSamplesLabel"));
			_disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.SampleQuantity, OnSampleQuantityChanged));

			_disposable.Add(_binsNumberTitle.Localize("Spectrum.NumberOfBinsShort"));
			_disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.BinsNumber, OnBinsNumberValueChanged));
		}

		void OnIsUpChanged(bool value)
		{
			_clickProxy.Enabled = value;
		}

		void OnSampleModeChanged(
			SampleMode value)
		{
			if (value.HasFlag(SampleMode.Ets))
			{
				_sampleQuantityValue.Font = AppFonts.SystemFontExtraSmall;
				_sampleRateValue.Font = AppFonts.SystemFontExtraSmall;
			}
			else if (value.HasFlag(default(SampleMode)))
			{
				_sampleQuantityValue.Font = AppFonts.SystemFontExtraSmall;
				_sampleRateValue.Font = AppFonts.SystemFontExtraSmall;
			}
		}

		/// <summary>
		/// ToResourceString yields a resource key, and the "CommonTerms.Empty" key is used when it
		/// returns null; the key is then resolved through the localizer, so the shown text follows
		/// the current culture.
		/// </summary>
		void OnSampleRateValueChanged(EngineeringNumber value)
		{
			var key = value.ToResourceString(2, false) ?? "CommonTerms.Empty";
			_sampleRateValue.StringValue = _localizer.GetString(key);
		}

		void OnSampleQuantityChanged(
			int value)
		{
			// The count is formatted by MagnitudeParser with the "S" argument rather than
			// localized.
			_sampleQuantityValue.StringValue =
				MagnitudeParser.ParseValue(value, "S");
		}

		void OnSampleRateChanged(
			EngineeringNumber value)
		{
			// The null-conditional call lets a null value fall through to the "CommonTerms.Empty"
			// key.
			var key = value?.ToResourceString(2, false) ?? "CommonTerms.Empty";

			// MaxWidth is set before the text so the label ellipsizes at the title's width; by the
			// constraints that width is half the tile minus 5, e.g. 95 points for a 200-point-wide
			// tile.
			_timebaseValue.MaxWidth = _timebaseTitle.Frame.Width;
			_timebaseValue.StringValue = _localizer.GetString(key);
		}

		void OnIsUsingEtsChanged(
			bool value)
		{
			// Picks the rate caption key from whether equivalent-time sampling is in use, then
			// resolves it in the current culture.
			_sampleRateTitle.StringValue = _localizer.GetString(
				value
					? "PropertiesSheet.EtsRateLabel"
					: "PropertiesSheet.SampleRateLabel");
		}

		void OnScopeMethodChanged(bool value)
		{
			// True shows the timebase title and sample-count pair and hides the spectrum title and
			// bins pair; false does the reverse. The rate rows and the timebase value stay visible
			// in both cases.
			_timebaseTitle.Hidden = !value;
			_spectrumTitle.Hidden = value;
			_sampleQuantityValue.Hidden = !value;
			_numSamplesTitle.Hidden = !value;
			_binsNumberValue.Hidden = value;
			_binsNumberTitle.Hidden = value;
		}

		/// <summary>
		/// Re-runs the localized handlers with the view model's current values, without waiting for
		/// a property change.
		/// </summary>
		void UpdateValues()
		{
			OnSampleRateChanged(_viewModel.Current);
			OnSampleQuantityChanged(_viewModel.SampleQuantity);
			OnSampleRateValueChanged(_viewModel.SampleRate);
			OnIsUsingEtsChanged(_viewModel.IsUsingEts);
		}
		
		void ShowPanel(object sender, EventArgs e)
		{
			// The command is run with no parameter.
			_viewModel.ShowPanel.Execute(null);
		}

		private void OnCultureChanged(System.Globalization.CultureInfo obj)
		{
			UpdateValues();
		}

		private void OnBinsNumberValueChanged(uint value)
		{
			// Shown as a plain number with no localized key lookup.
			_binsNumberValue.StringValue = value.ToString();
		}
		
		EllipsizedLabel CreateTextField(NSFont font, NSTextAlignment alignment, ThemeArgs themeArgs)
		{
			// Text colour is converted from the theme args once at creation rather than applied as
			// a text theme.
			return new EllipsizedLabel(font, ConstantTable.GetFloat(7))
			{
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = alignment,
				UsesSingleLineMode = true,
				TextColor = themeArgs.ToNSColor(),
				TranslatesAutoresizingMaskIntoConstraints = false
			};
		}

		private ThemedTextField2 CreateText(NSFont font, NSTextAlignment alignment, ThemeArgs themeArgs)
		{
			// The colour comes from TextTheme, and long text is cut off with a trailing ellipsis.
			return new ThemedTextField2()
			{
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = alignment,
				UsesSingleLineMode = true,
				LineBreakMode = NSLineBreakMode.TruncatingTail,
				TextTheme = themeArgs,
				Font = font,
				TranslatesAutoresizingMaskIntoConstraints = false
			};
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unhooking the click handler first means no click can reach the view model while
				// the bindings and fields are being disposed.
				_clickProxy.Activated -= ShowPanel;
				_disposable.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
