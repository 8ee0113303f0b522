using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling
{
    /// <summary>
    /// One row of a probe's scaling table: a tip voltage and what it reads as, each typed as a
    /// number. The last row is the empty one a new pair is typed into, and cannot be deleted.
    /// </summary>
    public class ProbeScalingTableRowViewModel : ViewModelBase
    {
        private readonly Action<ProbeScalingTableRowViewModel> changed;
        private string inputValue;
        private string outputValue;
        private bool isNotLastRow;

        public ProbeScalingTableRowViewModel(string inputValue, string outputValue, Action<ProbeScalingTableRowViewModel> changed, Action<ProbeScalingTableRowViewModel> delete)
        {
            this.inputValue = inputValue;
            this.outputValue = outputValue;
            this.changed = changed;
            DeleteRow = new ActionCommand(() => delete(this), () => IsNotLastRow);
        }

        public string InputValue
        {
            get => inputValue;
            set
            {
                if (SetProperty(ref inputValue, value ?? string.Empty))
                    Changed(nameof(IsInputValid));
            }
        }

        public string OutputValue
        {
            get => outputValue;
            set
            {
                if (SetProperty(ref outputValue, value ?? string.Empty))
                    Changed(nameof(IsOutputValid));
            }
        }

        /// <summary>
        /// A cell is valid when it is a number, or when the whole row is empty.
        /// </summary>
        public bool IsInputValid => IsEmpty || ProbesScalingEquationViewModel.Parse(inputValue, out _);

        public bool IsOutputValid => IsEmpty || ProbesScalingEquationViewModel.Parse(outputValue, out _);

        public bool IsEmpty => string.IsNullOrWhiteSpace(inputValue) && string.IsNullOrWhiteSpace(outputValue);

        public bool IsNotLastRow
        {
            get => isNotLastRow;
            set
            {
                if (SetProperty(ref isNotLastRow, value))
                    ((ActionCommand)DeleteRow).RaiseCanExecuteChanged();
            }
        }

        public ICommand DeleteRow { get; }

        private void Changed(string validityName)
        {
            RaisePropertyChanged(nameof(IsInputValid));
            RaisePropertyChanged(nameof(IsOutputValid));
            changed(this);
        }
    }
}
