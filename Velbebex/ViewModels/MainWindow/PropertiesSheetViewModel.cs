using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.SerialDecoding;
using Velbebex.ViewModels.Toolbars;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The properties sheet down the left of the main window, which holds the tools panel.
    /// </summary>
    public class PropertiesSheetViewModel : ViewModelBase
    {
        public PropertiesSheetViewModel(ToolsPanelViewModel toolsPanelViewModel)
        {
            ToolsPanelViewModel = toolsPanelViewModel;
        }

        public ToolsPanelViewModel ToolsPanelViewModel { get; }

        /// <summary>
        /// The input channels, each shown as its channel group.
        /// </summary>
        public ObservableCollection<ChannelOptionsViewModel> ChannelList { get; } = new ObservableCollection<ChannelOptionsViewModel>();

        /// <summary>
        /// The serial decoders added, each shown as its decoder group.
        /// </summary>
        public ObservableCollection<SerialDecoderGroupViewModel> SerialDecoderList { get; } = new ObservableCollection<SerialDecoderGroupViewModel>();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ToolsPanelViewModel.Dispose();
                foreach (var channel in ChannelList)
                    channel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
