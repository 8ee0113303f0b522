using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections
{
    /// <summary>
    /// The items a formula can be built from, in sections: the input channels, the operators and
    /// the functions the engine knows. A function inserts its name and an opening bracket.
    /// </summary>
    public class SectionsContainerViewModel : ViewModelBase
    {
        public SectionsContainerViewModel(IEnumerable<string> channelNames, MathsFormulaEntryViewModel entry)
        {
            Sections = new[]
            {
                Section("MathsChannels.Channels", channelNames.Select(name => Item(name, name, entry))),
                Section("MathsChannels.Operators", MathsFormula.Operators.Select(op => Item(op, op, entry))),
                Section("MathsChannels.Functions", MathsFormula.Functions.Select(function => Item(function, function + "(", entry))),
            };
        }

        public IReadOnlyList<InsertSectionViewModel> Sections { get; }

        /// <summary>
        /// The engine offers no advanced sections.
        /// </summary>
        public IReadOnlyList<InsertSectionViewModel> AdvancedSections { get; } = new InsertSectionViewModel[0];

        private static InsertableItemViewModel Item(string caption, string text, MathsFormulaEntryViewModel entry)
        {
            return new InsertableItemViewModel(caption, () => entry.Insert(text));
        }

        private static InsertSectionViewModel Section(string title, IEnumerable<InsertableItemViewModel> items)
        {
            return new InsertSectionViewModel(title, new[] { new InsertableItemRowViewModel(items.ToArray()) }, false);
        }
    }
}
