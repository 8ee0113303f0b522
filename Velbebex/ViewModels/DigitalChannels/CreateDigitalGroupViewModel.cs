/*
 * Builds a new digital group over the shared pin list when its command runs. It then appends the
 * group to the shared group collection and opens the new group's options panel through the given
 * show action.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.DigitalChannels
{
    /// <summary>
    /// Creates a digital group over the device's pins, adds it to the groups of the properties
    /// sheet and opens its options panel.
    /// </summary>
    public class CreateDigitalGroupViewModel : ViewModelBase
    {
        private readonly ISynchronizedCollection<DigitalGroupViewModel> groups;
        private readonly IReadOnlyList<Velbebex.GarraRio.DigitalPin> pins;
        private readonly Action<ViewModelBase> showOption;

        public CreateDigitalGroupViewModel(ISynchronizedCollection<DigitalGroupViewModel> groups, IReadOnlyList<Velbebex.GarraRio.DigitalPin> pins, Action<ViewModelBase> showOption)
        {
            this.groups = groups;
            this.pins = pins;
            this.showOption = showOption;
            CreateGroupCommand = new ActionCommand(CreateGroup);
        }

        public ICommand CreateGroupCommand { get; }

        private void CreateGroup()
        {
            // The number comes from the collection's count, so with two groups already present the
            // new one is number 3, named "Group 3".
            var number = groups.Count + 1;
            var group = new DigitalGroupViewModel(number, "Group " + number, pins, showOption);
            groups.Add(group);
            // The group's own command hands its options panel to showOption, the same path a click
            // on its row takes.
            group.OpenOptionsPanelCommand.Execute(null);
        }
    }
}
