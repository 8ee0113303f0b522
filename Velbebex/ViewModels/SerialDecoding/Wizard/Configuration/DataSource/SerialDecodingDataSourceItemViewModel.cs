using System;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>
    /// A channel offered to a data source; selecting it makes the data source read it.
    /// </summary>
    public class SerialDecodingDataSourceItemViewModel : DataSourceItemViewModel
    {
        private readonly Action<SerialDecodingDataSourceItemViewModel> chosen;

        public SerialDecodingDataSourceItemViewModel(string name, Action<SerialDecodingDataSourceItemViewModel> chosen) : base(name)
        {
            this.chosen = chosen;
        }

        protected override void OnSelect() => chosen(this);
    }
}
