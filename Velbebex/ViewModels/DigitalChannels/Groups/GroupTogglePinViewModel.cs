using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.DigitalChannels.Groups
{
    /// <summary>
    /// A pin's name button, which moves the pin into or out of the group.
    /// </summary>
    public class GroupTogglePinViewModel : ViewModelBase
    {
        private bool included;

        public GroupTogglePinViewModel(string name, Action toggle)
        {
            Name = name;
            ToggleIncluded = new ActionCommand(toggle);
        }

        public string Name { get; }

        public bool Included
        {
            get => included;
            set => SetProperty(ref included, value);
        }

        public ICommand ToggleIncluded { get; }
    }
}
