using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>
    /// A channel offered to a data source; selecting it makes the data source read it.
    /// </summary>
    public class SerialDecodingDataSourceItemViewModel : ViewModelBase
    {
        private bool isSelected;

        public SerialDecodingDataSourceItemViewModel(string name, Action<SerialDecodingDataSourceItemViewModel> chosen)
        {
            Name = name;
            Select = new ActionCommand(() => chosen(this));
        }

        public string Name { get; }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public ICommand Select { get; }
    }
}
