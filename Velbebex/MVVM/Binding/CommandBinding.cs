using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.MVVM.Binding
{
    /// <summary>
    /// Binds a command to a widget: each event of the observable executes the command when it
    /// can execute, and each change of CanExecute enables or disables the widget.
    /// <para>The property expression (for instance <c>() => button.Enabled</c>) gives the command
    /// parameter; when it names a writable bool member, the enabled state is written to it.
    /// An enabled setter, when given, is called with the state instead. A widget parameter
    /// expression replaces the command parameter. A can-execute function, or a constant in its
    /// place, replaces the command's CanExecute: a bool result is the state itself, any other
    /// result is passed to CanExecute.</para>
    /// </summary>
    public class CommandBinding<TSource, TProperty> : IDisposable
    {
        private readonly ICommand _command;
        private readonly Func<TProperty> _property;
        private readonly MemberAccess _enabledMember;
        private readonly Action<bool> _enabledSetter;
        private readonly Func<object> _widgetParameter;
        private readonly Func<object> _canExecuteCheck;
        private readonly IDisposable _events;

        public CommandBinding(TSource source,
                              ICommand command,
                              IObservable<EventPattern<EventArgs>> events,
                              Expression<Func<TProperty>> property = null,
                              Action<bool> enabledSetter = null,
                              Expression<Func<object>> widgetParameter = null,
                              Func<object> canExecuteCheck = null,
                              object canExecuteParameter = null)
        {
            _command = command ?? throw new ArgumentNullException(nameof(command));
            _property = property?.Compile();
            _enabledSetter = enabledSetter;
            _widgetParameter = widgetParameter?.Compile();
            _canExecuteCheck = canExecuteCheck ?? (canExecuteParameter != null ? () => canExecuteParameter : (Func<object>)null);

            var member = MemberAccess.TryFrom(property);
            if (member != null && member.CanWrite && member.Type == typeof(bool))
                _enabledMember = member;

            _command.CanExecuteChanged += OnCanExecuteChanged;
            _events = events?.Subscribe(_ => Execute());
            UpdateEnabled();
        }

        public void Dispose()
        {
            _command.CanExecuteChanged -= OnCanExecuteChanged;
            _events?.Dispose();
        }

        private object Parameter => _widgetParameter != null ? _widgetParameter() : _property != null ? (object)_property() : null;

        private bool CanExecute()
        {
            if (_canExecuteCheck == null)
                return _command.CanExecute(Parameter);
            var result = _canExecuteCheck();
            return result is bool enabled ? enabled : _command.CanExecute(result);
        }

        private void Execute()
        {
            var parameter = Parameter;
            if (CanExecute())
                _command.Execute(parameter);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            UpdateEnabled();
        }

        private void UpdateEnabled()
        {
            var enabled = CanExecute();
            if (_enabledSetter != null)
                _enabledSetter(enabled);
            else
                _enabledMember?.Set(enabled);
        }
    }
}
