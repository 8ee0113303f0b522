using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.DigitalChannels.Groups
{
    /// <summary>
    /// The pins of a digital group, least significant first, and the pins left out of it, in
    /// pin order.
    /// </summary>
    public class GroupPinsViewModel : ViewModelBase
    {
        public GroupPinsViewModel(IReadOnlyList<Velbebex.GarraRio.DigitalPin> pins)
        {
            IncludedPinViewModels = new SynchronizedCollection<GroupPinViewModel>();
            ExcludedPinViewModels = new SynchronizedCollection<GroupPinViewModel>(pins.Select(pin => new GroupPinViewModel(pin, this)));
            ReversePinSignificance = new ActionCommand(Reverse);
        }

        public ISynchronizedCollection<GroupPinViewModel> IncludedPinViewModels { get; }

        public ISynchronizedCollection<GroupPinViewModel> ExcludedPinViewModels { get; }

        public ICommand ReversePinSignificance { get; }

        /// <summary>
        /// Moves the pin into the group, as its most significant pin, or back out of it.
        /// </summary>
        internal void Toggle(GroupPinViewModel pin)
        {
            if (IncludedPinViewModels.Remove(pin))
            {
                pin.IncludedInGroup = false;
                var index = ExcludedPinViewModels.TakeWhile(other => other.Pin.Number < pin.Pin.Number).Count();
                ExcludedPinViewModels.Insert(index, pin);
            }
            else if (ExcludedPinViewModels.Remove(pin))
            {
                pin.IncludedInGroup = true;
                IncludedPinViewModels.Add(pin);
            }
        }

        /// <summary>
        /// Moves a pin of the group by the offset; a pin at either end stays there.
        /// </summary>
        internal void Move(GroupPinViewModel pin, int offset)
        {
            var index = IncludedPinViewModels.IndexOf(pin);
            var target = index + offset;
            if (index < 0 || target < 0 || target >= IncludedPinViewModels.Count)
                return;
            IncludedPinViewModels.RemoveAt(index);
            IncludedPinViewModels.Insert(target, pin);
        }

        private void Reverse()
        {
            var reversed = IncludedPinViewModels.Reverse().ToList();
            IncludedPinViewModels.Clear();
            foreach (var pin in reversed)
                IncludedPinViewModels.Add(pin);
        }
    }
}
