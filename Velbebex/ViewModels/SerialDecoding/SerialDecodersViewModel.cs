using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.SerialDecoding.Wizard;

namespace Velbebex.ViewModels.SerialDecoding
{
    /// <summary>
    /// The program's serial decoders: adding one through its editor, editing and deleting one;
    /// each decoder has its decoding table.
    /// </summary>
    public class SerialDecodersViewModel : ViewModelBase
    {
        private SerialDecoderEditor editor;
        private bool editorAdds;

        public SerialDecodersViewModel(SerialDecodingEngine engine, ObservableCollection<SerialDecoderGroupViewModel> serialDecoderList)
        {
            Engine = engine;
            SerialDecoderList = serialDecoderList;
        }

        public SerialDecodingEngine Engine { get; }

        /// <summary>
        /// The list the decoders added are shown in.
        /// </summary>
        public ObservableCollection<SerialDecoderGroupViewModel> SerialDecoderList { get; }

        /// <summary>
        /// The decoding table of each decoder added.
        /// </summary>
        public ObservableCollection<SerialDecodingTableViewModel> Tables { get; } = new ObservableCollection<SerialDecodingTableViewModel>();

        /// <summary>
        /// The editor open, or null.
        /// </summary>
        public SerialDecoderEditor Editor
        {
            get => editor;
            private set => SetProperty(ref editor, value);
        }

        /// <summary>
        /// Opens the editor, and shows its pages, on a new decoder of the first protocol.
        /// </summary>
        public SerialDecoderEditor AddDecoder()
        {
            editorAdds = true;
            return Open(new SerialDecoder(SerialDecodingEngine.Protocols[0]));
        }

        public SerialDecoderEditor Edit(SerialDecoderGroupViewModel group)
        {
            editorAdds = false;
            return Open(group.Decoder);
        }

        /// <summary>
        /// Closes the editor, adding its decoder if it was a new one; a decoder that cannot be
        /// finished yet leaves the editor open.
        /// </summary>
        public bool Finish()
        {
            if (Editor == null || !Editor.CanFinish)
                return false;
            if (editorAdds)
            {
                Engine.Add(Editor.Decoder);
                SerialDecoderList.Add(new SerialDecoderGroupViewModel(Editor.Decoder, SerialDecoderList.Count, g => Edit(g), Delete));
                Tables.Add(new SerialDecodingTableViewModel(Editor.Decoder, Engine));
            }
            else
            {
                SerialDecoderList.First(g => g.Decoder == Editor.Decoder).Invalidate();
                TableOf(Editor.Decoder).Refresh();
            }
            Close();
            return true;
        }

        /// <summary>
        /// Closes the editor; a new decoder is not added.
        /// </summary>
        public void Cancel() => Close();

        public void Delete(SerialDecoderGroupViewModel group)
        {
            if (!SerialDecoderList.Remove(group))
                return;
            Engine.Remove(group.Decoder);
            var table = TableOf(group.Decoder);
            Tables.Remove(table);
            table.Dispose();
            group.Dispose();
        }

        public SerialDecodingTableViewModel TableOf(SerialDecoder decoder) => Tables.First(t => t.MemberId == decoder.Id);

        private SerialDecoderEditor Open(SerialDecoder decoder)
        {
            Close();
            Editor = new SerialDecoderEditor(decoder, Engine, () => Finish(), Close);
            if (VelbebexIoC.Default.IsRegistered<IDialogService>())
                VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(Editor.Lightbox);
            return Editor;
        }

        private void Close()
        {
            var open = Editor;
            Editor = null;
            open?.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
                foreach (var group in SerialDecoderList)
                    group.Dispose();
                foreach (var table in Tables)
                    table.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
