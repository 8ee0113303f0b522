using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Controls
{
    /// <summary>
    /// A row of buttons with, below it, the panels the chosen button opens.
    /// </summary>
    public abstract class ItemGroupRowViewModelBase : ViewModelBase
    {
        protected ItemGroupRowViewModelBase(IEnumerable<ViewModelBase> buttons)
        {
            ButtonRowViewModels = new ButtonRow(buttons.ToArray());
        }

        public ButtonRow ButtonRowViewModels { get; }

        public ObservableCollection<ViewModelBase> CollapsibleViewModels { get; } = new ObservableCollection<ViewModelBase>();

        /// <summary>
        /// The row's buttons.
        /// </summary>
        public class ButtonRow
        {
            public ButtonRow(ViewModelBase[] current)
            {
                Current = current;
            }

            public ViewModelBase[] Current { get; }
        }
    }
}
