/*
 * Fills the list with one item per engine window function, in the engine's order, so an item's
 * position equals the engine's WindowFunctionIndex. Picking an item writes that position back. The
 * engine's index is read only once, here at construction.
 */
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.Timebase.Options
{
    /// <summary>
    /// The spectrum's window function, picked from those the engine offers.
    /// </summary>
    public class SpectrumWindowFunctionOptionViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly TimebaseModel model;

        public SpectrumWindowFunctionOptionViewModel(TimebaseModel model)
        {
            this.model = model;
            foreach (var name in model.Engine.WindowFunctions)
                ItemSource.Add(new AutoCompleteListBoxListItem(name));
            // Assigning base.SelectedItem skips the override, so construction does not write the
            // index back to the engine.
            base.SelectedItem = ItemSource[model.Engine.WindowFunctionIndex];
        }

        public override AutoCompleteListBoxListItem SelectedItem
        {
            get => base.SelectedItem;
            set
            {
                var index = ItemSource.IndexOf(value);
                // A value not found in the list is ignored, and both the engine's index and the
                // selection keep their values.
                if (index < 0)
                    return;
                model.Engine.WindowFunctionIndex = index;
                base.SelectedItem = value;
            }
        }
    }
}
