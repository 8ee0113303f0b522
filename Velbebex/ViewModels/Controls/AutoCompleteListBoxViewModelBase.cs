/*
 * Base for a type-to-choose list. The entries, the selected entry and the typed filter text are
 * bindable. The add and delete commands call virtual hooks that derived classes override; by
 * default both commands stay disabled and do nothing.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.Services.AutoCompleteListBox;

namespace Velbebex.ViewModels.Controls
{
    /// <summary>
    /// A list to choose from by typing: its entries, the chosen one and the text typed. A list
    /// that can be edited gives add and delete commands; otherwise they cannot run.
    /// </summary>
    public abstract class AutoCompleteListBoxViewModelBase : ViewModelBase
    {
        private AutoCompleteListBoxListItem selectedItem;
        /// <summary>
        /// The filter starts as empty rather than null, so an override of CanAddListItem can read
        /// FilterString without a null check.
        /// </summary>
        private string filterString = string.Empty;

        protected AutoCompleteListBoxViewModelBase()
        {
            AddListItemCommand = new ActionCommand(AddListItem, CanAddListItem);
            DeleteListItemCommand = new ActionCommand(DeleteListItem, CanDeleteListItem);
        }

        public ObservableCollection<AutoCompleteListBoxListItem> ItemSource { get; } = new ObservableCollection<AutoCompleteListBoxListItem>();

        public virtual AutoCompleteListBoxListItem SelectedItem
        {
            get => selectedItem;
            set
            {
                // Only a real change of selection re-queries the delete command, since whether
                // deletion is allowed may depend on what is selected.
                if (SetProperty(ref selectedItem, value))
                    ((ActionCommand)DeleteListItemCommand).RaiseCanExecuteChanged();
            }
        }

        public string FilterString
        {
            get => filterString;
            set
            {
                // A changed filter text re-queries the add command. These casts rely on the
                // constructor having created both commands as ActionCommand.
                if (SetProperty(ref filterString, value))
                    ((ActionCommand)AddListItemCommand).RaiseCanExecuteChanged();
            }
        }

        public ICommand AddListItemCommand { get; }

        public ICommand DeleteListItemCommand { get; }

        protected virtual bool CanAddListItem() => false;

        protected virtual void AddListItem()
        {
        }

        protected virtual bool CanDeleteListItem() => false;

        protected virtual void DeleteListItem()
        {
        }
    }
}
