/*
 * Lists the member headers of all the grid's viewports as choices, with the grid's selected member
 * chosen, and choosing one runs that header's select command. The whole list is rebuilt when the
 * viewports change, when the selected member changes, or when a listed header is renamed.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>
    /// The scope views of the grid as a set of choices: choosing one selects its tab.
    /// </summary>
    public class ManageGraphViewModel : ViewModelBase
    {
        private readonly MainViewportGridViewModel _grid;
        /// <summary>
        /// Holds the one live subscription to header renames. Assigning a new one disposes the
        /// previous one, so each rebuild watches only the headers it listed.
        /// </summary>
        private readonly SerialDisposable _names = new SerialDisposable();
        private ChoiceList _members;

        public ManageGraphViewModel(MainViewportGridViewModel grid)
        {
            _grid = grid;
            ShouldDispose(_names);
            Refresh();
            _grid.Viewports.CollectionChanged += (s, e) => Refresh();
            ShouldDispose(_grid.AttachMethodUp(() => _grid.SelectedMember, _ => Refresh()));
        }

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> ViewportMembers => _members.Items;

        private void Refresh()
        {
            var headers = _grid.Viewports.SelectMany(v => v.MemberHeaders).ToList();
            _members?.Dispose();
            _members = new ChoiceList(headers.Select(h => h.Name), _grid.SelectedMember?.Name,
                name => headers.First(h => h.Name == name).SelectCommand.Execute(null));
            RaisePropertyChanged(nameof(ViewportMembers));
            // A view renamed is listed under its new name.
            _names.Disposable = headers.Select(h => h.WhenPropertyChanged.Where(name => name == nameof(MemberHeaderViewModel.Name))).Merge().Subscribe(_ => Refresh());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _members.Dispose();
            base.Dispose(disposing);
        }
    }
}
