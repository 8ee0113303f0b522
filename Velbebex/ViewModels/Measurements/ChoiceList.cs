/*
 * Keeps a list of named choice items and the one selected name; each item calls back into Choose,
 * which updates the name, re-marks every item and then tells the owner.
 */
using System;
using System.Collections.Generic;
using Velbebex.Common.Types.Collections;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// A set of named choices of which one is chosen; choosing one marks it alone as selected and
    /// tells the owner.
    /// </summary>
    public class ChoiceList
    {
        private readonly Action<string> changed;

        public ChoiceList(IEnumerable<string> names, string selected, Action<string> changed)
        {
            this.changed = changed;
            Items = new SynchronizedCollection<SynchronizedChoiceItemViewModelBase>();
            foreach (var name in names)
                Items.Add(new ChoiceItemViewModel(name, Choose));
            // The owner is not told of the starting choice; if it matches no name, no item is
            // marked.
            Selected = selected;
            Refresh();
        }

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> Items { get; }

        public string Selected { get; private set; }

        public void Choose(string name)
        {
            // Choosing the current name again does nothing and does not notify.
            if (name == Selected)
                return;
            Selected = name;
            Refresh();
            changed?.Invoke(name);
        }

        private void Refresh()
        {
            foreach (var item in Items)
                item.IsSelected = item.Name == Selected;
        }

        public void Dispose()
        {
            foreach (var item in Items)
                item.Dispose();
        }
    }
}
