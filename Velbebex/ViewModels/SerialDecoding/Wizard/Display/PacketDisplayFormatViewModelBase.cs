/*
 * Presents a decoder's byte display format as a string picked from the names of ByteDisplayType,
 * while subclasses decide which decoder field holds the format: one for the graph, one for the
 * table. DisplayType parses the name, ignores unknown or unchanged values, and writes through the
 * abstract Format.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>
    /// How a decoder writes its packets' bytes, chosen from the engine's display types.
    /// </summary>
    public abstract class PacketDisplayFormatViewModelBase : ViewModelBase
    {
        protected PacketDisplayFormatViewModelBase(SerialDecoder decoder)
        {
            Decoder = decoder;
        }

        protected SerialDecoder Decoder { get; }

        /// <summary>
        /// The list holds the enum's member names, so each entry parses back through Enum.TryParse.
        /// </summary>
        public ObservableCollection<string> AvailableDisplayTypes { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(ByteDisplayType)));

        public string DisplayType
        {
            get => Format.ToString();
            set
            {
                // This Enum.TryParse overload is case-sensitive and also accepts numeric strings,
                // so a string such as "1" parses too.
                if (!Enum.TryParse(value, out ByteDisplayType format) || format == Format)
                    return;
                Format = format;
                RaisePropertyChanged();
            }
        }

        protected abstract ByteDisplayType Format { get; set; }
    }

    /// <summary>
    /// Binds the format to the decoder's graph setting.
    /// </summary>
    public class GraphPacketDisplayFormatViewModel : PacketDisplayFormatViewModelBase
    {
        public GraphPacketDisplayFormatViewModel(SerialDecoder decoder) : base(decoder)
        {
        }

        protected override ByteDisplayType Format
        {
            get => Decoder.GraphFormat;
            set => Decoder.GraphFormat = value;
        }
    }

    /// <summary>
    /// Binds the format to the decoder's table setting.
    /// </summary>
    public class TablePacketDisplayFormatViewModel : PacketDisplayFormatViewModelBase
    {
        public TablePacketDisplayFormatViewModel(SerialDecoder decoder) : base(decoder)
        {
        }

        protected override ByteDisplayType Format
        {
            get => Decoder.TableFormat;
            set => Decoder.TableFormat = value;
        }
    }
}
