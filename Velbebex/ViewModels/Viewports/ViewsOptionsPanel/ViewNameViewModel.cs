using System.Linq;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>
    /// The name of the selected scope view; a name is taken only when it is not blank and no
    /// other view has it.
    /// </summary>
    public class ViewNameViewModel : ViewModelBase
    {
        private readonly MainViewportGridViewModel _grid;
        private string _name;

        public ViewNameViewModel(MainViewportGridViewModel grid)
        {
            _grid = grid;
            _name = grid.SelectedMember?.Name;
            ShouldDispose(_grid.AttachMethodUp(() => _grid.SelectedMember, member => Name = member?.Name));
        }

        public string Name
        {
            get => _name;
            set
            {
                if (!SetProperty(ref _name, value))
                    return;
                RaisePropertyChanged(nameof(IsValidViewportName));
                var member = _grid.SelectedMember;
                if (member != null && IsValidViewportName)
                    member.Name = value;
            }
        }

        public bool IsValidViewportName =>
            !string.IsNullOrWhiteSpace(_name)
            && !_grid.Viewports.SelectMany(v => v.MemberHeaders).Any(h => h != _grid.SelectedMember && h.Name == _name);
    }
}
