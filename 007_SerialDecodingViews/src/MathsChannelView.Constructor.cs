using System.Reactive.Disposables;
using Velbebex.ViewModels.MathsChannels;

namespace SerialDecodingViews
{
    public partial class MathsChannelView
    {
        /// <summary>
        /// Builds the row and binds it, with the sizes and spacing of the other channel rows.
        /// </summary>
        public MathsChannelView(MathsChannelGroupViewModel viewModel)
        {
            this.viewModel = viewModel;
            disposables = new CompositeDisposable();
            spacing = (float)SpacingMetrics.LeadingInset;
            width = (int)UpDownGroupMetrics.NormalWidth;
            height = (int)UpDownGroupMetrics.NormalHeight;
            AddViews();
            BindViews();
            viewModel.Invalidate();
        }
    }
}
