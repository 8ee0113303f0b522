using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.MVVM.Menus
{
    /// <summary>
    /// A menu item: either a submenu of items, or an item with a title, shortcut keys and the
    /// command it runs.
    /// </summary>
    public class MenuItemViewModel : ViewModelBase
    {
        private string _shortcutKeys;

        public MenuItemViewModel(string id, string titleKey, ICommand action, string shortcutKeys, params MenuItemViewModel[] subItems)
        {
            ID = id;
            TitleKey = titleKey;
            Action = action;
            _shortcutKeys = shortcutKeys;
            SubItems = subItems ?? new MenuItemViewModel[0];
        }

        public string ID { get; }

        public string TitleKey { get; }

        public ICommand Action { get; }

        public MenuItemViewModel[] SubItems { get; }

        public bool HasSubItems => SubItems.Length > 0;

        public string ShortcutKeys
        {
            get { return _shortcutKeys; }
            set { SetProperty(ref _shortcutKeys, value); }
        }
    }
}
