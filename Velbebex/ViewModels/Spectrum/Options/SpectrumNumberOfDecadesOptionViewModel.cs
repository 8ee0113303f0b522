/*
 * Holds how many decades a logarithmic axis spans, from 1 to 8 and 4 at first, with commands that
 * step it by one while the option is enabled.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// How many decades a logarithmic axis spans, stepped by one within its limits.
    /// </summary>
    public class SpectrumNumberOfDecadesOptionViewModel : SpectrumOptionViewModelBase
    {
        public const int MinimumDecades = 1;
        public const int MaximumDecades = 8;

        private int decadesNumber = 4;

        public SpectrumNumberOfDecadesOptionViewModel()
        {
            // The ++ and -- go through the setter, so at a limit the step is clamped away: at 8,
            // Increase sets 9, which stores 8 again and raises nothing.
            IncreaseCommand = new ActionCommand(() => DecadesNumber++, () => IsEnabled);
            DecreaseCommand = new ActionCommand(() => DecadesNumber--, () => IsEnabled);
        }

        public ICommand IncreaseCommand { get; }

        public ICommand DecreaseCommand { get; }

        public int DecadesNumber
        {
            get => decadesNumber;
            // Clamps any value, whether from the commands or a binding, into MinimumDecades to
            // MaximumDecades.
            set => SetProperty(ref decadesNumber, Math.Max(MinimumDecades, Math.Min(MaximumDecades, value)));
        }
    }
}
