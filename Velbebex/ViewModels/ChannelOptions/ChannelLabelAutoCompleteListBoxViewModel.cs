/*
 * Keeps a list of channel labels in which choosing an item renames the channel; typing new text
 * and adding it puts it in the list and chooses it at once.
 */
using System.Linq;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The labels a channel can be given: a label typed is added to the list, and the label chosen
    /// names the channel.
    /// </summary>
    public class ChannelLabelAutoCompleteListBoxViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly ChannelGroupViewModel channel;

        public ChannelLabelAutoCompleteListBoxViewModel(ChannelGroupViewModel channel)
        {
            this.channel = channel;
        }

        public override AutoCompleteListBoxListItem SelectedItem
        {
            get => base.SelectedItem;
            set
            {
                base.SelectedItem = value;
                // Clearing the selection leaves the channel's name as it is.
                if (value != null)
                    channel.ChannelName = value.Name;
            }
        }

        /// <summary>
        /// Adding needs non-blank text that matches no listed name exactly, so a name differing
        /// only in case is still added.
        /// </summary>
        protected override bool CanAddListItem() => !string.IsNullOrWhiteSpace(FilterString) && ItemSource.All(item => item.Name != FilterString);

        protected override void AddListItem()
        {
            var item = new AutoCompleteListBoxListItem(FilterString);
            ItemSource.Add(item);
            SelectedItem = item;
        }

        protected override bool CanDeleteListItem() => SelectedItem != null;

        protected override void DeleteListItem()
        {
            // Deleting clears the selection, which does not rename the channel.
            ItemSource.Remove(SelectedItem);
            SelectedItem = null;
        }
    }
}
