using System.Reactive.Disposables;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions;

namespace SerialDecodingViews
{
	public partial class ProbeModeView
	{
		/// <summary>
		/// The caption above the probe mode choices; the view collapses while the mode is unavailable.
		/// </summary>
		public ProbeModeView(ChannelHtPickupProbeModeViewModel viewModel)
		{
			this.viewModel = viewModel;
			syncCtxt = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
			disposables = new CompositeDisposable();
			TranslatesAutoresizingMaskIntoConstraints = false;
			CreateUI();
			SetupDataBindings();
		}
	}
}
