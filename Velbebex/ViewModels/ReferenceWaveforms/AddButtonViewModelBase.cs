using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// A button of the add section: its name, whether it has data to make a reference waveform
    /// from, and the command that makes one.
    /// </summary>
    public abstract class AddButtonViewModelBase : ViewModelBase
    {
        private bool isDataAvailable;

        protected AddButtonViewModelBase(ReferenceWaveformListViewModel references)
        {
            References = references;
            CreateReferenceWaveform = new ActionCommand(Create, () => IsDataAvailable);
        }

        protected ReferenceWaveformListViewModel References { get; }

        public abstract string Name { get; }

        public bool IsDataAvailable
        {
            get => isDataAvailable;
            protected set => SetProperty(ref isDataAvailable, value);
        }

        public ICommand CreateReferenceWaveform { get; }

        protected abstract void Create();
    }
}
