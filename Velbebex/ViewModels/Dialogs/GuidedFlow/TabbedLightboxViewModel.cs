using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.GuidedFlow
{
    /// <summary>
    /// A guided flow: its steps, the one selected, and Back, Next, Finish and Cancel. Next and
    /// Finish need the selected step to be valid; Finish runs the given action. Finishing or
    /// cancelling ends the flow (IsClosed). The commands are asked again whenever the step or
    /// its validity changes.
    /// </summary>
    public class TabbedLightboxViewModel : ViewModelBase
    {
        private int selectedTabIndex;
        private bool isClosed;

        public TabbedLightboxViewModel(IEnumerable<ValidatingTabViewModelBase> viewModels, Action finish)
        {
            ViewModels = viewModels.ToArray();
            BackCommand = new ActionCommand(() => SelectedTabIndex--, () => selectedTabIndex > 0);
            NextCommand = new ActionCommand(() => SelectedTabIndex++, () => !IsLastTab && Selected.IsValid);
            FinishCommand = new ActionCommand(() =>
            {
                finish?.Invoke();
                IsClosed = true;
            }, () => IsLastTab && Selected.IsValid);
            CancelCommand = new ActionCommand(() => IsClosed = true);
            foreach (var tab in ViewModels)
                ShouldDispose(tab.AttachMethodUp(() => tab.IsValid, _ => RequeryCommands()));
        }

        public IReadOnlyList<ValidatingTabViewModelBase> ViewModels { get; }

        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            private set
            {
                if (!SetProperty(ref selectedTabIndex, value))
                    return;
                RaisePropertyChanged(nameof(IsLastTab));
                RequeryCommands();
            }
        }

        public bool IsLastTab => selectedTabIndex == ViewModels.Count - 1;

        public bool IsClosed
        {
            get => isClosed;
            private set => SetProperty(ref isClosed, value);
        }

        public ICommand BackCommand { get; }

        public ICommand NextCommand { get; }

        public ICommand FinishCommand { get; }

        public ICommand CancelCommand { get; }

        private ValidatingTabViewModelBase Selected => ViewModels[selectedTabIndex];

        /// <summary>
        /// Back, Next and Finish depend on the step selected and on its validity.
        /// </summary>
        private void RequeryCommands()
        {
            foreach (var command in new[] { BackCommand, NextCommand, FinishCommand })
                ((ActionCommand)command).RaiseCanExecuteChanged();
        }
    }
}
