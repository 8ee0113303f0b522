using System.Reactive.Disposables;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.ChannelOptions;

namespace SerialDecodingViews
{
	public partial class ChannelGroupView
	{
		/// <summary>
		/// A channel's group in the properties sheet, of the normal group size.
		/// </summary>
		public ChannelGroupView(ChannelGroupViewModel viewModel)
		{
			this._viewModel = viewModel;
			this._inset = (float)SpacingMetrics.LeadingInset;
			this._width = (int)UpDownGroupMetrics.NormalWidth;
			this._height = (int)UpDownGroupMetrics.NormalHeight;
			this._localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");
			this._disposables = new CompositeDisposable();
			this.CreateLayout();
			this.BindViewModel();
			this._viewModel.Invalidate();
		}

		/// <summary>
		/// The probe mode row shows the connected probe, and only while the channel's probe is one
		/// that reports itself.
		/// </summary>
		private string FormatProbeMode(object[] args)
		{
			string probe = args[0] as string;
			bool flag = (args[1] as bool?).GetValueOrDefault() && !string.IsNullOrEmpty(probe);
			this._infoStack.SetVisibilityPriority(ChannelGroupView.GetVisibilityPriority(flag), this._probeModeField);
			if (!flag)
			{
				return string.Empty;
			}
			return probe;
		}
	}
}
