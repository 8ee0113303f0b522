using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>
    /// The boundary mode of the phase rulers, chosen from <see cref="PhaseRulersBoundaryMode"/>.
    /// </summary>
    public class PhaseRulersBoundaryModeOptionViewModel : PhaseRulersOptionViewModelBase
    {
        private PhaseRulersBoundaryMode boundaryMode = PhaseRulersBoundaryMode.ZeroTo360;

        public ObservableCollection<string> BoundaryModes { get; } =
            new ObservableCollection<string>(Enum.GetNames(typeof(PhaseRulersBoundaryMode)));

        public PhaseRulersBoundaryMode BoundaryMode
        {
            get => boundaryMode;
            set
            {
                if (SetProperty(ref boundaryMode, value))
                    RaisePropertyChanged(nameof(CurrentBoundaryMode));
            }
        }

        /// <summary>
        /// The mode's name; a name that is not a mode is ignored.
        /// </summary>
        public string CurrentBoundaryMode
        {
            get => boundaryMode.ToString();
            set
            {
                if (Enum.TryParse(value, out PhaseRulersBoundaryMode mode) && BoundaryModes.Contains(value))
                    BoundaryMode = mode;
            }
        }
    }
}
