/*
 * Maps key sequence strings to commands, guarded by a lock; registering a sequence again replaces
 * its command.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.Services.Keyboard
{
    /// <summary>
    /// Key combinations and the commands they run. A combination with no command does nothing.
    /// </summary>
    public class KeyboardService : IKeyboardService
    {
        private readonly Dictionary<string, ICommand> shortcuts = new Dictionary<string, ICommand>();

        public void Register(string keySequence, ICommand command)
        {
            lock (shortcuts)
                shortcuts[keySequence] = command;
        }

        public void HandleKeySequence(string keySequence)
        {
            ICommand command;
            // A null sequence is looked up as the empty string. The command runs outside the lock,
            // with a null parameter, and only when CanExecute allows it.
            lock (shortcuts)
                shortcuts.TryGetValue(keySequence ?? string.Empty, out command);
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }
    }
}
