/*
 * Renders one selectable EngineeringNumber option as a themed button bound to a
 * TimebaseCollectionConfigViewModel. Clicking writes the option into the view model's Current. A
 * subscription to Current re-applies the Up themes when the option equals Current and the Down
 * themes otherwise, dispatched to the main thread. Enabled follows IsAvailable through a second
 * subscription.
 */
using System;
using System.Reactive.Disposables;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Timebase;
using static Velbebex.MVVM.Cocoa.Binding.NSObjectBindingExtensions;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;
using Velbebex.MVVM.Interfaces;
using static Velbebex.MVVM.IoC.VelbebexIoC;

namespace SerialDecodingViews
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "NotAccessedField.Local")]
	public class TimebaseConfigField : ThemedButton3
	{
		private readonly CompositeDisposable _disposables = new CompositeDisposable();

		private TimebaseCollectionConfigViewModel _viewModel;

		/// <summary>
		/// Resolved once when the type is initialised and shared by every field.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "InconsistentNaming")]
		private static readonly ISynchronizer _synchronizer =
			Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");

		private EngineeringNumber _value;

		public TimebaseConfigField(EngineeringNumber t, TimebaseCollectionConfigViewModel viewModel)
		{
			_viewModel = viewModel;
			_value = t;
			Enabled = _viewModel.IsAvailable;

			// object.Equals treats two nulls as equal, so a null option is drawn selected while
			// Current is null.
			TextTheme = object.Equals(t, _viewModel.Current)
				? ThemeArgs.PopUpTextFieldTextUp
				: ThemeArgs.PopUpTextFieldTextDown;
			HighlightedTextTheme = ThemeArgs.PopUpTextFieldTextUp;
			BackgroundTheme = object.Equals(t, _viewModel.Current)
				? ThemeArgs.PopUpTextFieldUp
				: ThemeArgs.PopUpTextFieldDown;
			HighlightedBackgroundTheme = ThemeArgs.PopUpTextFieldUp;
			BorderTheme = object.Equals(t, _viewModel.Current)
				? ThemeArgs.PopUpTextFieldUp
				: ThemeArgs.PopUpTextFieldDown;

			HighlightedBorderTheme = ThemeArgs.PopUpTextFieldDown;

			Font = AppFonts.SystemFontMedium;

			BorderWidth = 1;

			// A null option gets no title.
			Title = t != null ? t.GetValueString(0) : null;

			Clicked += OnAction;

			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.Current, OnCurrentChanged));

			_disposables.Add(this.AttachPropertyUp(_viewModel, () => Enabled,
				() => _viewModel.IsAvailable));
		}

		private void OnCurrentChanged(EngineeringNumber obj)
		{
			// The theme update is dispatched through the synchronizer's main-thread call rather
			// than run inside the change callback.
			_synchronizer.InvokeOnMainThread(ReverseUISelection);
		}

		private void OnAction(object sender, EventArgs e)
		{
			_viewModel.Current = _value;
		}

		private void ReverseUISelection()
		{
			TextTheme = object.Equals(_value, _viewModel.Current)
				? ThemeArgs.PopUpTextFieldTextUp
				: ThemeArgs.PopUpTextFieldTextDown;
			BackgroundTheme = object.Equals(_value, _viewModel.Current)
				? ThemeArgs.PopUpTextFieldUp
				: ThemeArgs.PopUpTextFieldDown;
			// The border follows the background, matching the choice made in the constructor.
			BorderTheme = BackgroundTheme;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaches the click handler and ends both subscriptions, so the view model no
				// longer updates this field.
				Clicked -= OnAction;
				_disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
