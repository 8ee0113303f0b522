using System.Reactive.Disposables;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;

namespace SerialDecodingViews
{
    public partial class ProbesScalingTableView
    {
        /// <summary>
        /// The table editor of a probe's scaling, with cells of the sizes the width notes give
        /// (100-point cells, a 20-point delete column, a 15-point scroller) and rows as high as
        /// the header.
        /// </summary>
        public ProbesScalingTableView(ProbesScalingTableViewModel viewModel)
        {
            TranslatesAutoresizingMaskIntoConstraints = false;
            _vm = viewModel;
            _d_cell = new CompositeDisposable();
            _d_table = new CompositeDisposable();
            _cellHeight = 22;
            _cellWidth = 100;
            _decreaseWidth = 20;
            _decreaseHeight = 20;
            _scrollerWidth = 15;
            _pencilHeight = 16;
            _exponentWidth = _cellWidth;
            CreateViewHierarchy();
            _vm.Invalidate();
        }
    }
}
