using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>
    /// One data source a viewport can show, and whether it shows it; Toggle flips it.
    /// </summary>
    public class DataSourceToggleItemViewModel : ViewModelBase
    {
        private bool _enabled;

        public DataSourceToggleItemViewModel(string name, bool enabled)
        {
            Name = name;
            _enabled = enabled;
            Toggle = new ActionCommand(() => Enabled = !Enabled);
        }

        public string Name { get; }

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        public ActionCommand Toggle { get; }
    }
}
