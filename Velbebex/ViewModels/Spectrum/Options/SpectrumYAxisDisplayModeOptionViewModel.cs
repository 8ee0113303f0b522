/*
 * Holds the y-axis display mode, Magnitude at first, chosen by name from the enum's names, with
 * the typed value alongside the string for code that reads it.
 */
using System.Collections.ObjectModel;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// The y-axis display mode of the spectrum, chosen from <see cref="SpectrumYAxisDisplayMode"/>.
    /// </summary>
    public class SpectrumYAxisDisplayModeOptionViewModel : SpectrumOptionViewModelBase
    {
        private SpectrumYAxisDisplayMode displayMode = SpectrumYAxisDisplayMode.Magnitude;

        public ObservableCollection<string> AvailableDisplayModeCollection { get; } = EnumChoice.Names<SpectrumYAxisDisplayMode>();

        public SpectrumYAxisDisplayMode DisplayMode => displayMode;

        public string CurrentDisplayMode
        {
            get => displayMode.ToString();
            set
            {
                // A null or unknown name leaves the mode as it is; DisplayMode is raised as well
                // only after a real change.
                if (SetProperty(ref displayMode, EnumChoice.Parse(value, displayMode)))
                    RaisePropertyChanged(nameof(DisplayMode));
            }
        }
    }
}
