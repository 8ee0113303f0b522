/*
 * Base for the vehicle-detail pickers, built on an autocomplete list box. Each picker fills its
 * list from its entries once. The allowCustom flag decides whether typed text can be added as a
 * new entry and whether the chosen entry can be deleted. Selected maps between a name and its
 * item. All subclasses but the recent-vehicle one only pick the starting entries and the flag. The
 * recent-vehicle list also puts new vehicles at the top and skips repeats.
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// A vehicle detail chosen from a list; a list that takes custom entries adds the text typed
    /// as a new entry and can delete the chosen one.
    /// </summary>
    public abstract class VehicleDetailsListViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly bool _allowCustom;

        protected VehicleDetailsListViewModel(IEnumerable<string> entries, bool allowCustom)
        {
            _allowCustom = allowCustom;
            foreach (var entry in entries)
                ItemSource.Add(new AutoCompleteListBoxListItem(entry));
        }

        /// <summary>
        /// The name of the chosen entry, or null.
        /// </summary>
        public string Selected
        {
            get => SelectedItem?.Name;
            // A name not in the list clears the selection, since FirstOrDefault then gives null.
            // If names repeat, the first match wins.
            set => SelectedItem = ItemSource.FirstOrDefault(i => i.Name == value);
        }

        /// <summary>
        /// Adding needs non-blank text that no entry matches exactly. The comparison is
        /// case-sensitive, so "abc" and "ABC" can both be added.
        /// </summary>
        protected override bool CanAddListItem() =>
            _allowCustom && !string.IsNullOrWhiteSpace(FilterString) && ItemSource.All(i => i.Name != FilterString);

        protected override void AddListItem()
        {
            // The text is stored as typed, and the new item becomes the selection at once.
            var item = new AutoCompleteListBoxListItem(FilterString);
            ItemSource.Add(item);
            SelectedItem = item;
        }

        protected override bool CanDeleteListItem() => _allowCustom && SelectedItem != null;

        protected override void DeleteListItem()
        {
            // Entries from the starting list can be deleted as well, since CanDeleteListItem
            // checks only the flag and that something is selected.
            ItemSource.Remove(SelectedItem);
            SelectedItem = null;
        }
    }

    public class MakesAutoCompleteListBoxViewModel : VehicleDetailsListViewModel
    {
        public MakesAutoCompleteListBoxViewModel() : base(new string[0], true)
        {
        }
    }

    public class ModelsAutoCompleteListBoxViewModel : VehicleDetailsListViewModel
    {
        public ModelsAutoCompleteListBoxViewModel() : base(new string[0], true)
        {
        }
    }

    public class EcuMakeAutoCompleteListBoxViewModel : VehicleDetailsListViewModel
    {
        public EcuMakeAutoCompleteListBoxViewModel() : base(new string[0], true)
        {
        }
    }

    /// <summary>
    /// The number of cylinders, one to sixteen.
    /// </summary>
    public class CylindersAutoCompleteListBoxViewModel : VehicleDetailsListViewModel
    {
        /// <summary>
        /// The entries are the strings "1" to "16"; Enumerable.Range takes a start and a count.
        /// </summary>
        public CylindersAutoCompleteListBoxViewModel() : base(Enumerable.Range(1, 16).Select(n => n.ToString()), false)
        {
        }
    }

    public class ConfigurationAutoCompleteListBoxViewModel : VehicleDetailsListViewModel
    {
        public ConfigurationAutoCompleteListBoxViewModel() : base(System.Enum.GetNames(typeof(EngineConfiguration)), false)
        {
        }
    }

    public class TestConditionsAutoCompleteListBoxViewModel : VehicleDetailsListViewModel
    {
        public TestConditionsAutoCompleteListBoxViewModel() : base(System.Enum.GetNames(typeof(TestCondition)), false)
        {
        }
    }

    /// <summary>
    /// The vehicles entered before, by their details; choosing one fills the details in.
    /// </summary>
    public class RecentVehicleAutoCompleteListBoxViewModel : VehicleDetailsListViewModel
    {
        public RecentVehicleAutoCompleteListBoxViewModel() : base(new string[0], false)
        {
        }

        public void Add(string vehicle)
        {
            if (ItemSource.Any(i => i.Name == vehicle))
                return;
            // The newest vehicle goes first. A vehicle already listed keeps its place and is not
            // moved up.
            ItemSource.Insert(0, new AutoCompleteListBoxListItem(vehicle));
        }
    }
}
