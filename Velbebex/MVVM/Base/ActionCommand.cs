/*
 * Wraps delegates as an ICommand. CanExecute consults the optional predicate, and Execute runs the
 * action only after CanExecute passes, with the parameter converted to T. The non-generic form
 * adapts parameterless delegates.
 */
using System;
using System.Windows.Input;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// A command that runs an action with its parameter. With no action it can never execute.
    /// </summary>
    public class ActionCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public ActionCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _execute != null && (_canExecute == null || _canExecute(Convert(parameter)));
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute(Convert(parameter));
        }

        /// <summary>
        /// Nothing in the class raises CanExecuteChanged on its own, so callers must call this when
        /// the predicate's inputs change.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private static T Convert(object parameter)
        {
            // A null parameter becomes default(T), for example 0 when T is int.
            if (parameter == null)
                return default(T);
            // A value that is not already a T goes through ChangeType: "5" with T int becomes 5,
            // while an unconvertible value throws.
            return parameter is T value ? value : (T)System.Convert.ChangeType(parameter, typeof(T));
        }
    }

    /// <summary>
    /// A command that runs an action and takes no parameter.
    /// </summary>
    public class ActionCommand : ActionCommand<object>
    {
        public ActionCommand(Action execute, Func<bool> canExecute = null)
            : base(execute == null ? (Action<object>)null : _ => execute(), canExecute == null ? (Func<object, bool>)null : _ => canExecute())
        {
        }
    }
}
