/*
 * Holds the state of a viewport member's tab and the commands that act on it. Select and Close set
 * the tab's visibility and selection flags and the body's visibility together. They then refresh
 * the commands whose can-execute reads that state. Tearing off and docking only flip a private
 * flag that enables one command of that pair and disables the other.
 */
using System;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// The tab of a viewport member over its body: its name, selection, and the commands that
    /// select, close, tear off and dock the member.
    /// </summary>
    public abstract class MemberHeaderViewModel : ViewModelBase
    {
        private string _name;
        private bool _isVisible = true;
        private bool _isByTypeSelected;
        private bool _isVisuallySelected;
        private bool _isTorn;

        protected MemberHeaderViewModel(string name, MemberBodyViewModel body)
        {
            _name = name;
            Body = body;
            SelectCommand = new ActionCommand(Select);
            // Close can run only while the tab is visible, so every change of IsVisible here is
            // followed by RaiseCanExecuteChanged.
            CloseCommand = new ActionCommand(Close, () => IsVisible);
            TearCommand = new ActionCommand(() => SetTorn(true), () => !_isTorn);
            DockCommand = new ActionCommand(() => SetTorn(false), () => _isTorn);
        }

        /// <summary>
        /// A new id per instance, by which grids find the viewport holding this member.
        /// </summary>
        public Guid MemberId { get; } = Guid.NewGuid();

        public MemberBodyViewModel Body { get; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsByTypeSelected
        {
            get => _isByTypeSelected;
            set => SetProperty(ref _isByTypeSelected, value);
        }

        public bool IsVisuallySelected
        {
            get => _isVisuallySelected;
            set => SetProperty(ref _isVisuallySelected, value);
        }

        public ActionCommand SelectCommand { get; }

        public ActionCommand CloseCommand { get; }

        public ActionCommand TearCommand { get; }

        public ActionCommand DockCommand { get; }

        private void Select()
        {
            IsVisible = true;
            CloseCommand.RaiseCanExecuteChanged();
            IsByTypeSelected = true;
            IsVisuallySelected = true;
            // Selecting a selected member again still tells the grid it was chosen last.
            RaisePropertyChanged(nameof(IsVisuallySelected));
            Body.IsVisible = true;
        }

        private void Close()
        {
            // The grids shown here remove a member once its IsVisible turns false.
            IsVisible = false;
            IsByTypeSelected = false;
            IsVisuallySelected = false;
            Body.IsVisible = false;
            CloseCommand.RaiseCanExecuteChanged();
        }

        private void SetTorn(bool isTorn)
        {
            // Tear is enabled only while not torn and Dock only while torn, so both commands are
            // refreshed after the flag changes.
            _isTorn = isTorn;
            TearCommand.RaiseCanExecuteChanged();
            DockCommand.RaiseCanExecuteChanged();
        }
    }
}
