using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.ColorPicker
{
    /// <summary>
    /// One colour swatch of the colour picker: its colour, whether it is the one chosen, and the
    /// command that chooses it.
    /// </summary>
    public class ColorButtonViewModel : ViewModelBase
    {
        private bool isSelected;

        public ColorButtonViewModel(Color color, Action<ColorButtonViewModel> select)
        {
            Color = color;
            SelectColor = new ActionCommand(() => select(this));
        }

        public Color Color { get; }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public ICommand SelectColor { get; }
    }
}
