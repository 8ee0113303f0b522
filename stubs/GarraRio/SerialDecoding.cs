// Stand-in for the engine's serial decoding: the protocols it decodes with their data sources and
// advanced options, the decoders it is given (held as given), and the packets it decodes from the
// stand-in device, whose serial line carries the same bytes in every buffer.
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Channels;

namespace Velbebex.GarraRio.SerialDecoding
{
    /// <summary>
    /// How a data source is read: as it is, or by its edges through a threshold.
    /// </summary>
    public enum SerialDataSourceKind
    {
        Analog,
        Edge,
    }

    public enum SerialOptionKind
    {
        Bool,
        Integer,
        Float,
        ShortEnum,
        LongEnum,
        Placeholder,
        BaudRate,
        Time,
    }

    /// <summary>
    /// How a packet's bytes are written, in the graph or in the table.
    /// </summary>
    public enum ByteDisplayType
    {
        Hex,
        Binary,
        Decimal,
        Ascii,
    }

    public class SerialDataSource
    {
        public SerialDataSource(string name, SerialDataSourceKind kind)
        {
            Name = name;
            Kind = kind;
        }

        public string Name { get; }

        public SerialDataSourceKind Kind { get; }
    }

    /// <summary>
    /// One advanced option of a protocol: its kind, its limits or choices, and the value it holds
    /// (an enum option holds the index of its choice; a bool holds 0 or 1; a time is off at its
    /// minimum and on at its maximum).
    /// </summary>
    public class SerialOption
    {
        public SerialOption(string name, SerialOptionKind kind, double value, double min = 0, double max = 0, double step = 1, params string[] choices)
        {
            Name = name;
            Kind = kind;
            Value = value;
            Min = min;
            Max = max;
            Step = step;
            Choices = choices;
        }

        public string Name { get; }

        public SerialOptionKind Kind { get; }

        public double Value { get; set; }

        public double Min { get; }

        public double Max { get; }

        public double Step { get; }

        public IReadOnlyList<string> Choices { get; }

        /// <summary>
        /// The values offered as presets, smallest first.
        /// </summary>
        public IReadOnlyList<double> Presets { get; init; } = new double[0];

    }

    public class SerialProtocol
    {
        private readonly Func<SerialOption[]> options;

        public SerialProtocol(string name, SerialDataSource[] dataSources, Func<SerialOption[]> options)
        {
            Name = name;
            DataSources = dataSources;
            this.options = options;
        }

        public string Name { get; }

        public IReadOnlyList<SerialDataSource> DataSources { get; }

        /// <summary>
        /// A fresh set of the protocol's advanced options at their defaults.
        /// </summary>
        public SerialOption[] CreateOptions() => options();
    }

    /// <summary>
    /// One field of a decoded packet: a column of the decoding table.
    /// </summary>
    public class SerialField
    {
        public SerialField(string name, bool isBool)
        {
            Name = name;
            IsBool = isBool;
        }

        public string Name { get; }

        public bool IsBool { get; }
    }

    public class SerialPacket
    {
        public SerialPacket(int buffer, int number, double startTime, double endTime, byte data, bool isValid)
        {
            Buffer = buffer;
            Number = number;
            StartTime = startTime;
            EndTime = endTime;
            Data = data;
            IsValid = isValid;
        }

        public int Buffer { get; }

        public int Number { get; }

        public double StartTime { get; }

        public double EndTime { get; }

        public byte Data { get; }

        public bool IsValid { get; }
    }

    /// <summary>
    /// A decoder the engine was given: it holds its settings as set.
    /// </summary>
    public class SerialDecoder
    {
        public SerialDecoder(SerialProtocol protocol)
        {
            SetProtocol(protocol);
        }

        public Guid Id { get; } = Guid.NewGuid();

        public SerialProtocol Protocol { get; private set; }

        public string Name { get; set; }

        public bool Enabled { get; set; } = true;

        /// <summary>
        /// The channel each data source of the protocol reads, in the protocol's order.
        /// </summary>
        public string[] Sources { get; private set; }

        public double Threshold { get; set; }

        public double Hysteresis { get; set; }

        public bool Inverted { get; set; }

        public SerialOption[] Options { get; private set; }

        public ByteDisplayType GraphFormat { get; set; }

        public ByteDisplayType TableFormat { get; set; }

        public bool AllBuffers { get; set; }

        public bool BetweenTimeRulers { get; set; }

        /// <summary>
        /// Makes the decoder decode another protocol: its data sources have no channel and its
        /// options are the protocol's defaults; a name that was the old protocol's becomes the
        /// new one's.
        /// </summary>
        public void SetProtocol(SerialProtocol protocol)
        {
            if (Name == null || Name == Protocol?.Name)
                Name = protocol.Name;
            Protocol = protocol;
            Sources = protocol.DataSources.Select(_ => (string)null).ToArray();
            Options = protocol.CreateOptions();
        }
    }

    public class SerialDecodingEngine
    {
        /// <summary>
        /// The bytes the stand-in device's serial line carries in each buffer.
        /// </summary>
        private static readonly byte[] LineBytes = { 0x47, 0x61, 0x72, 0x72, 0x61, 0x00, 0xFF, 0x0D };

        private readonly List<SerialDecoder> decoders = new List<SerialDecoder>();

        public static IReadOnlyList<SerialProtocol> Protocols { get; } = new[]
        {
            new SerialProtocol("UART",
                new[] { new SerialDataSource("Data", SerialDataSourceKind.Edge) },
                () => new[]
                {
                    new SerialOption("Baud rate", SerialOptionKind.BaudRate, 9600, 50, 10e6) { Presets = new double[] { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 } },
                    new SerialOption("Data bits", SerialOptionKind.Integer, 8, 5, 9),
                    new SerialOption("Stop bits", SerialOptionKind.Float, 1, 1, 2, 0.5),
                    new SerialOption("Parity", SerialOptionKind.ShortEnum, 0, choices: new[] { "None", "Odd", "Even" }),
                    new SerialOption("Bit order", SerialOptionKind.LongEnum, 0, choices: new[] { "LSB first", "MSB first" }),
                    new SerialOption("Idle high", SerialOptionKind.Bool, 1),
                    new SerialOption("Packet timeout", SerialOptionKind.Time, 0, 0, 1e-3),
                    new SerialOption(string.Empty, SerialOptionKind.Placeholder, 0),
                }),
            new SerialProtocol("SPI",
                new[]
                {
                    new SerialDataSource("Clock", SerialDataSourceKind.Edge),
                    new SerialDataSource("Data", SerialDataSourceKind.Edge),
                    new SerialDataSource("Select", SerialDataSourceKind.Analog),
                },
                () => new[]
                {
                    new SerialOption("Bit rate", SerialOptionKind.BaudRate, 1e6, 1e3, 50e6) { Presets = new double[] { 100e3, 500e3, 1e6, 5e6, 10e6 } },
                    new SerialOption("Word size", SerialOptionKind.Integer, 8, 4, 32),
                    new SerialOption("Clock phase", SerialOptionKind.ShortEnum, 0, choices: new[] { "0", "1" }),
                }),
        };

        /// <summary>
        /// The channels of the stand-in device a data source can read.
        /// </summary>
        public IReadOnlyList<string> Channels { get; } = StandInChannels.Create().Select(c => c.Name).ToArray();

        /// <summary>
        /// The fields of every decoded packet, one a table column.
        /// </summary>
        public IReadOnlyList<SerialField> Fields { get; } = new[]
        {
            new SerialField("Packet", false),
            new SerialField("Buffer", false),
            new SerialField("Start time", false),
            new SerialField("End time", false),
            new SerialField("Data", false),
            new SerialField("Valid", true),
        };

        /// <summary>
        /// The views a decoding between time rulers can follow.
        /// </summary>
        public IReadOnlyList<string> Views { get; } = new[] { "1" };

        public double ThresholdLimit => 20;

        public double ThresholdStep => 0.1;

        public double HysteresisLimit => 2;

        public double HysteresisStep => 0.01;

        public int BufferCount { get; } = 2;

        public int CurrentBuffer { get; } = 1;

        public IReadOnlyList<SerialDecoder> Decoders => decoders;

        public event Action DecodersChanged;

        public SerialDecoder Add(SerialDecoder decoder)
        {
            decoders.Add(decoder);
            DecodersChanged?.Invoke();
            return decoder;
        }

        public bool Remove(SerialDecoder decoder)
        {
            if (!decoders.Remove(decoder))
                return false;
            DecodersChanged?.Invoke();
            return true;
        }

        /// <summary>
        /// Decodes the stand-in line for a decoder: nothing while it is off or has no channel on
        /// its first data source; the current buffer, or all buffers, as the decoder says. A
        /// stop byte of 0xFF is a framing error.
        /// </summary>
        public IReadOnlyList<SerialPacket> Decode(SerialDecoder decoder)
        {
            var packets = new List<SerialPacket>();
            if (!decoder.Enabled || decoder.Sources.Length == 0 || decoder.Sources[0] == null)
                return packets;
            var bitTime = 1 / Math.Max(1, decoder.Options.FirstOrDefault(o => o.Kind == SerialOptionKind.BaudRate)?.Value ?? 1);
            var bits = 10;
            var first = decoder.AllBuffers ? 0 : CurrentBuffer;
            for (var buffer = first; buffer < BufferCount; buffer++)
            {
                for (var i = 0; i < LineBytes.Length; i++)
                {
                    var data = (byte)(decoder.Inverted ? ~LineBytes[i] : LineBytes[i]);
                    var start = i * bits * bitTime;
                    packets.Add(new SerialPacket(buffer + 1, packets.Count + 1, start, start + bits * bitTime, data, data != 0xFF));
                }
            }
            return packets;
        }
    }
}

namespace Velbebex.GarraRio.Reactive.SerialDecoding.Table
{
    /// <summary>
    /// The font sizes the decoding table offers, smallest first.
    /// </summary>
    public enum AvailableFontOptions
    {
        Size12,
        Size20,
        Size28,
        Size36,
        Size42,
    }
}
