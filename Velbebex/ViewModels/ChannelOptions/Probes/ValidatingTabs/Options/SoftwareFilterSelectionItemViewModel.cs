/*
 * Wraps one ProbeSoftwareFilter as a button item. Its command passes that filter value to the
 * owner's callback, and the owner sets IsSelected on every item to mark the chosen one.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options
{
    /// <summary>
    /// One software filter a probe can apply, chosen by its button.
    /// </summary>
    public class SoftwareFilterSelectionItemViewModel : ViewModelBase
    {
        private bool isSelected;

        public SoftwareFilterSelectionItemViewModel(ProbeSoftwareFilter filter, Action<ProbeSoftwareFilter> select)
        {
            Filter = filter;
            // The filter value, not the item, is captured, so the owner's callback receives the
            // enum value directly.
            SelectSoftwareFilterCommand = new ActionCommand(() => select(filter));
        }

        public ProbeSoftwareFilter Filter { get; }

        public string SoftwareFilterAsText => Filter.ToString();

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public ICommand SelectSoftwareFilterCommand { get; }
    }
}
