using System;
using System.Reactive.Linq;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MoreTools
{
    /// <summary>
    /// A tool as one of its buttons shows it: pressing runs the tool, pressing the star makes it a
    /// favourite or not.
    /// </summary>
    public abstract class MoreToolsViewModelBase : ViewModelBase
    {
        private readonly IDisposable favouriteChanges;

        protected MoreToolsViewModelBase(MoreTool tool)
        {
            Tool = tool;
            PressButton = new ActionCommand(tool.Press);
            PressFavourite = new ActionCommand(() => tool.IsFavourite = !tool.IsFavourite);
            favouriteChanges = tool.WhenPropertyChanged
                .Where(name => name == nameof(MoreTool.IsFavourite))
                .Subscribe(_ => RaisePropertyChanged(nameof(IsFavourite)));
        }

        public MoreTool Tool { get; }

        public ICommand PressButton { get; }

        public ICommand PressFavourite { get; }

        public bool IsFavourite => Tool.IsFavourite;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                favouriteChanges.Dispose();
            base.Dispose(disposing);
        }
    }
}
