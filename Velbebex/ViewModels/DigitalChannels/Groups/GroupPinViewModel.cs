/*
 * Wraps one digital pin for the group editor. Its name button and both arrows call back into the
 * owning GroupPinsViewModel, which moves this object between the included and excluded lists or
 * along the included list. IncludedInGroup mirrors the button's Included flag.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.DigitalChannels.Groups
{
    /// <summary>
    /// A pin in the group's pin lists: its name button, and the arrows that move it within the
    /// group.
    /// </summary>
    public class GroupPinViewModel : ViewModelBase
    {
        public GroupPinViewModel(Velbebex.GarraRio.DigitalPin pin, GroupPinsViewModel owner)
        {
            Pin = pin;
            TogglePinViewModel = new GroupTogglePinViewModel(pin.Name, () => owner.Toggle(this));
            MoveUpCommand = new ActionCommand(() => owner.Move(this, -1));
            MoveDownCommand = new ActionCommand(() => owner.Move(this, 1));
        }

        public Velbebex.GarraRio.DigitalPin Pin { get; }

        public GroupTogglePinViewModel TogglePinViewModel { get; }

        /// <summary>
        /// Raises its own change only when the flag flips. The button raises Included separately.
        /// Toggle sets this flag after it has moved the pin between the lists.
        /// </summary>
        public bool IncludedInGroup
        {
            get => TogglePinViewModel.Included;
            set
            {
                if (TogglePinViewModel.Included == value)
                    return;
                TogglePinViewModel.Included = value;
                RaisePropertyChanged();
            }
        }

        public ICommand MoveUpCommand { get; }

        public ICommand MoveDownCommand { get; }
    }
}
