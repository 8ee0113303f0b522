using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>
    /// The display page: the decoder's name, its packet formats in the graph and the table, the
    /// table's contents and the time rulers.
    /// </summary>
    public class SerialDecodingDisplayViewModel : ViewModelBase
    {
        public SerialDecodingDisplayViewModel(SerialDecoder decoder, SerialDecodingEngine engine)
        {
            SerialDecodingNameOptionViewModel = new SerialDecodingNameOptionViewModel(decoder, engine);
            GraphDisplayFormatViewModel = new GraphPacketDisplayFormatViewModel(decoder);
            TableDisplayFormatViewModel = new TablePacketDisplayFormatViewModel(decoder);
            TableContentsViewModel = new SerialDecodingTableContentsViewModel(decoder);
            TimeRulers = new SerialDecodingTimeRulersViewModel(decoder, engine);
        }

        public SerialDecodingNameOptionViewModel SerialDecodingNameOptionViewModel { get; }

        public PacketDisplayFormatViewModelBase GraphDisplayFormatViewModel { get; }

        public PacketDisplayFormatViewModelBase TableDisplayFormatViewModel { get; }

        public SerialDecodingTableContentsViewModel TableContentsViewModel { get; }

        public SerialDecodingTimeRulersViewModel TimeRulers { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SerialDecodingNameOptionViewModel.Dispose();
                GraphDisplayFormatViewModel.Dispose();
                TableDisplayFormatViewModel.Dispose();
                TableContentsViewModel.Dispose();
                TimeRulers.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
