/*
 * Keeps a probe's unit text and a list with one item per unit source, marking as selected the item
 * that matches the unit. Setting Unit picks the source whose symbol equals it, or the custom
 * source when none does. Choosing an item that has a symbol sets Unit to that symbol. Choosing one
 * without a symbol only moves the selection and keeps the typed text.
 */
using System;
using System.Linq;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details
{
    /// <summary>
    /// A probe's unit: chosen from the unit sources, or typed, which chooses the source whose
    /// unit it is (or the custom source). A unit is one to four characters.
    /// </summary>
    public class ProbeDetailsUnitsViewModel : ViewModelBase
    {
        public const int MaxUnitLength = 4;
        private string unit;

        public ProbeDetailsUnitsViewModel(string unit)
        {
            // One item per value of the source enumeration, each given Choose as its callback.
            UnitTypes = new SynchronizedCollection<UnitSourceItemViewModel>();
            foreach (ProbeUnitSource source in Enum.GetValues(typeof(ProbeUnitSource)))
                UnitTypes.Add(new UnitSourceItemViewModel(source, Choose));
            // Set through the property so that the matching source is marked from the start; a
            // null unit is stored as empty.
            Unit = unit;
        }

        public ISynchronizedCollection<UnitSourceItemViewModel> UnitTypes { get; }

        public string Unit
        {
            get => unit;
            set
            {
                if (!SetProperty(ref unit, value ?? string.Empty))
                    return;
                RaisePropertyChanged(nameof(IsUnitValid));
                // Typed text equal to an item's symbol selects that item, and unmatched text such
                // as "xyz" selects Custom; exactly one item ends up selected when Custom is among
                // the sources.
                var source = UnitTypes.FirstOrDefault(item => item.Symbol == unit)?.Source ?? ProbeUnitSource.Custom;
                foreach (var item in UnitTypes)
                    item.IsSelected = item.Source == source;
            }
        }

        /// <summary>
        /// Length counts UTF-16 characters: one to four are valid, so an empty unit, or one of five
        /// characters, is not.
        /// </summary>
        public bool IsUnitValid => unit.Length > 0 && unit.Length <= MaxUnitLength;

        private void Choose(UnitSourceItemViewModel item)
        {
            if (item.Symbol != null)
                Unit = item.Symbol;
            else
            {
                foreach (var other in UnitTypes)
                    other.IsSelected = other == item;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in UnitTypes)
                    item.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
