using System.Reactive.Disposables;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.ConnectDetect;

namespace SerialDecodingViews
{
	public partial class ChannelIndicatorView
	{
		/// <summary>
		/// A tile showing the channel's letter in the colour of its connect detect status; the
		/// letter's font is fitted between 8 and 20 points.
		/// </summary>
		public ChannelIndicatorView(ConnectDetectChannelIndicatorViewModel viewModel)
		{
			this.viewModel = viewModel;
			subscriptions = new CompositeDisposable();
			passedColor = ThemeArgs.PanelBorderValid.ToCGColor();
			failedColor = ThemeArgs.StatusThemeColourError.ToCGColor();
			neutralColor = ThemeArgs.ConnectDetectBackground.ToCGColor();
			minimumFontSize = 8;
			maximumFontSize = 20;
			SetupView();
			SetupConstraints();
			SetupBindings();
			// The bindings pass on later changes only, so the current letter and status are raised once.
			viewModel.Invalidate();
		}
	}
}
