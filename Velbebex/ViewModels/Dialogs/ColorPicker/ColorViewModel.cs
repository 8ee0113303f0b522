using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.ColorPicker
{
    /// <summary>
    /// The colour picker: preset and channel swatches, and a custom colour. The chosen colour is
    /// the selected swatch's, or the custom one when no swatch has it. Select gives the chosen
    /// colour to the given action; Select and Close end the picker (IsClosed).
    /// </summary>
    public class ColorViewModel : ViewModelBase
    {
        private Color color;
        private bool isClosed;

        public ColorViewModel(Color current, IEnumerable<Color> presets, IEnumerable<Color> channelColors, Action<Color> select)
        {
            ColorButtons = new ObservableCollection<ColorButtonViewModel>(presets.Select(c => new ColorButtonViewModel(c, Choose)));
            ChannelColorButtons = new ObservableCollection<ColorButtonViewModel>(channelColors.Select(c => new ColorButtonViewModel(c, Choose)));
            Color = current;
            SelectCommand = new ActionCommand(() =>
            {
                select?.Invoke(Color);
                IsClosed = true;
            });
            CloseCommand = new ActionCommand(() => IsClosed = true);
        }

        public ObservableCollection<ColorButtonViewModel> ColorButtons { get; }

        public ObservableCollection<ColorButtonViewModel> ChannelColorButtons { get; }

        public Color Color
        {
            get => color;
            set
            {
                if (!SetProperty(ref color, value))
                    return;
                foreach (var button in ColorButtons.Concat(ChannelColorButtons))
                    button.IsSelected = button.Color == value;
                RaisePropertyChanged(nameof(CustomIsSelected));
            }
        }

        public bool CustomIsSelected => !ColorButtons.Concat(ChannelColorButtons).Any(b => b.IsSelected);

        public bool IsClosed
        {
            get => isClosed;
            private set => SetProperty(ref isClosed, value);
        }

        public ICommand SelectCommand { get; }

        public ICommand CloseCommand { get; }

        private void Choose(ColorButtonViewModel button)
        {
            Color = button.Color;
        }
    }
}
