using System.Collections.Generic;
using System.Globalization;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Resources;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The languages tab of the settings options panel: the languages the program has text for
    /// (only the one it runs in, as no other string table came with it) and the current one,
    /// which is the localiser's culture.
    /// </summary>
    public class SettingsLanguageViewModel : ViewModelBase
    {
        private readonly Localizer localizer = new Localizer();

        public SettingsLanguageViewModel()
        {
            LanguageList = new[] { localizer.Culture.TwoLetterISOLanguageName };
        }

        public IReadOnlyList<string> LanguageList { get; }

        public string CurrentLanguage
        {
            get => localizer.Culture.TwoLetterISOLanguageName;
            set
            {
                if (value == CurrentLanguage)
                    return;
                localizer.Culture = new CultureInfo(value);
                RaisePropertyChanged();
            }
        }
    }
}
