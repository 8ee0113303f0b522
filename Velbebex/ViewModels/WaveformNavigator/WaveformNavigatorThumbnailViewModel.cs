using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Capture;
using Velbebex.MVVM.Base;
using Velbebex.Services.WaveformNavigator;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>
    /// One buffer's thumbnail in the navigator: its number, capture time and waveform, drawn at
    /// the size its view gives; SelectedCommand shows that buffer.
    /// </summary>
    public class WaveformNavigatorThumbnailViewModel : ViewModelBase
    {
        private readonly StandInBuffer buffer;
        private readonly Action select;
        private Size size;
        private IImage image;
        private bool selected;
        private bool isVisible = true;
        private bool isTimestampVisible;
        private Point position;

        public WaveformNavigatorThumbnailViewModel(StandInBuffer buffer, Action select)
        {
            this.buffer = buffer;
            this.select = select;
            SelectedCommand = new ActionCommand(() => this.select());
        }

        public int BufferNumber => buffer.Number;

        public DateTime Timestamp => buffer.Timestamp;

        public ICommand SelectedCommand { get; }

        /// <summary>
        /// The size in pixels the view draws the thumbnail at; the waveform is drawn again to it.
        /// </summary>
        public Size Size
        {
            get => size;
            set
            {
                if (SetProperty(ref size, value))
                    Image = new WaveformThumbnailImage(buffer.Samples, value.Width, value.Height);
            }
        }

        public IImage Image
        {
            get => image;
            private set => SetProperty(ref image, value);
        }

        public bool Selected
        {
            get => selected;
            set => SetProperty(ref selected, value);
        }

        public bool IsVisible
        {
            get => isVisible;
            set => SetProperty(ref isVisible, value);
        }

        public bool IsTimestampVisible
        {
            get => isTimestampVisible;
            set => SetProperty(ref isTimestampVisible, value);
        }

        public Point Position
        {
            get => position;
            set => SetProperty(ref position, value);
        }
    }
}
