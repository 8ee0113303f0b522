using Velbebex.Common.Types.DataPresentation;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table
{
    /// <summary>
    /// A column of the decoding table: one field of the decoded packets, shown or not.
    /// </summary>
    public class SerialDecodingTableColumnViewModel : ViewModelBase, ITableColumn
    {
        private bool enabled = true;

        public SerialDecodingTableColumnViewModel(SerialField field)
        {
            Field = field;
        }

        public SerialField Field { get; }

        public string Name => Field.Name;

        public bool IsBool => Field.IsBool;

        public bool Enabled
        {
            get => enabled;
            set => SetProperty(ref enabled, value);
        }

        public TextAlignment Alignment => TextAlignment.Center;
    }
}
