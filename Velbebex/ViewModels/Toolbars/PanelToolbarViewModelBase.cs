using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// A toolbar that opens its own panel in the main window's options panel: ShowPanel opens it
    /// and IsPanelOpen tells whether it is the one shown.
    /// </summary>
    public abstract class PanelToolbarViewModelBase : ViewModelBase
    {
        private readonly OptionsPanelViewModel optionsPanel;
        private readonly IDisposable subscription;
        private bool isPanelOpen;

        protected PanelToolbarViewModelBase(OptionsPanelViewModel optionsPanel, ViewModelBase panel)
        {
            this.optionsPanel = optionsPanel;
            Panel = panel;
            ShowPanel = new ActionCommand(() => optionsPanel.Show(Panel), () => IsAvailable);
            subscription = optionsPanel.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(OptionsPanelViewModel.CurrentOption))
                    IsPanelOpen = optionsPanel.CurrentOption == Panel;
            });
        }

        /// <summary>
        /// The view model of the panel the toolbar opens.
        /// </summary>
        public ViewModelBase Panel { get; }

        public ICommand ShowPanel { get; }

        public bool IsPanelOpen
        {
            get => isPanelOpen;
            private set => SetProperty(ref isPanelOpen, value);
        }

        public virtual bool IsAvailable => true;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscription.Dispose();
                Panel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
