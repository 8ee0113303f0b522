/*
 * Holds the lookup toggle's state: the loaded template's name, whether a template is loaded and
 * whether it is on. The toggle command can run only once a template is loaded.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup
{
    /// <summary>
    /// The loaded lookup template, by its name, and whether the table shows its texts in place of
    /// the data.
    /// </summary>
    public class SerialDecodingLookupItemViewModel : ViewModelBase
    {
        private string name = string.Empty;
        private bool isTemplateLoaded;
        private bool enabled;

        public SerialDecodingLookupItemViewModel()
        {
            ToggleEnabled = new ActionCommand(() => Enabled = !Enabled, () => IsTemplateLoaded);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public bool IsTemplateLoaded
        {
            get => isTemplateLoaded;
            set
            {
                // The command's availability depends on this flag, so the view is told to ask
                // again whenever the flag changes.
                if (SetProperty(ref isTemplateLoaded, value))
                    ((ActionCommand)ToggleEnabled).RaiseCanExecuteChanged();
            }
        }

        public bool Enabled
        {
            get => enabled;
            set => SetProperty(ref enabled, value);
        }

        public ICommand ToggleEnabled { get; }
    }
}
