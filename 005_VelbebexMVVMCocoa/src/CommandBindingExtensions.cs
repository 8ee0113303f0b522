using System;
using System.Linq.Expressions;
using System.Windows.Input;
using AppKit;
using Velbebex.MVVM.Binding;
using System.Reactive.Linq;
using System.Reactive;
using Foundation;

namespace Velbebex.MVVM.Cocoa
{
    public static class CommandBindingExtensions
    {
        /// <summary>
        /// Attach the specified command to the specified widget object using the given event name. 
        /// This method will add a handler to the event on add and remove it on remove to prevent 
        /// memory leaks. 
        /// 
        /// The command is added to the NSViewIntegration viewCommands dictionary making it accessable 
        /// by the event handler created when adding the NSView, no matter where in your VM it is placed.
        /// The View will only ask the viewmodel once for this list at AddTileViews in the NSViewIntegration.
        /// 
        /// CanExecute will check all of the relevant actions (buttons) to see if they 
        /// should be enabled and disable them if appropriate.
        /// </summary>
        /// <param name="widgetObject"> The widget instance that this command will be bound to.
        /// It will be enabled or disabled accordingly and watch for events configured through the
        /// cases indicating the event type. Once the event is added you are responsible 
        /// for removing it using the RemoveObserver method defined below. Use the 
        /// methods within this class to create the bindings for the type of UI 
        /// component you are binding for. </param>
        /// <param name="command"> The command from the VM that this view should be bound to.
        /// The view should inform the command of important TileEvents and the 
        /// command should notify the view of important UICommandEvents (such as
        /// change view to X).</param>
        /// <param name="eventName"> The string name of the event that you want to trigger 
        /// this command. e.g. "Click" for a button </param>
        /// <param name="eventObservable">The observable to check to enable/disable the widget.</param>
        public static CommandBinding<NSObject, bool> AttachObserver(this NSObject widgetObject, ICommand command, IObservable<EventPattern<EventArgs>> eventObservable)
        {
            return new CommandBinding<NSObject, bool>(widgetObject, command, eventObservable, null, null, null, null, null);
        }

        /// <summary>
        /// Attach the specified command to the specified widget object using the given event name. 
        /// This method will add a handler to the event on add and remove it on remove to prevent 
        /// memory leaks. 
        /// 
        /// The command is added to the NSViewIntegration viewCommands dictionary making it accessable 
        /// by the event handler created when adding the NSView, no matter where in your VM it is placed.
        /// The View will only ask the viewmodel once for this list at AddTileViews in the NSViewIntegration.
        /// 
        /// CanExecute will check all of the relevant actions (buttons) to see if they 
        /// should be enabled and disable them if appropriate.
        /// </summary>
        /// <param name="widgetObject"> The widget instance that this command will be bound to.
        /// It will be enabled or disabled accordingly and watch for events configured through the
        /// cases indicating the event type. Once the event is added you are responsible 
        /// for removing it using the RemoveObserver method defined below. Use the 
        /// methods within this class to create the bindings for the type of UI 
        /// component you are binding for. </param>
        /// <param name="command"> The command from the VM that this view should be bound to.
        /// The view should inform the command of important TileEvents and the 
        /// command should notify the view of important UICommandEvents (such as
        /// change view to X).</param>
        /// <param name="eventName"> The string name of the event that you want to trigger 
        /// this command. e.g. "Click" for a button </param>
        /// <param name="eventObservable">The observable to check to enable/disable the widget.</param>
        /// <param name="boolParameterExpression">The CommandBinding assumes that the 
        /// ICommand is an ActionCommand<bool> so the CommandParameter is a bool or convertible from bool. 
        /// This parameter is a Lambda expression, which will be used to create a 
        /// Func<bool> that this command will evaluate to give the bool that gets passed into CommandExecute as the parameter.
        /// e.g. () => !userEditingProfile</param>
        public static CommandBinding<NSObject, bool> AttachObserver(this NSObject widgetObject, ICommand command, IObservable<EventPattern<EventArgs>> eventObservable, Expression<Func<bool>> boolParameterExpression)
        {
            return new CommandBinding<NSObject, bool>(widgetObject, command, eventObservable, boolParameterExpression,null, null, null, null);

        }

        /// <summary>
        /// Attach the specified command to the specified widget object using the given event name. 
        /// This method will add a handler to the event on add and remove it on remove to prevent 
        /// memory leaks. 
        /// 
        /// The command is added to the NSViewIntegration viewCommands dictionary making it accessable 
        /// by the event handler created when adding the NSView, no matter where in your VM it is placed.
        /// The View will only ask the viewmodel once for this list at AddTileViews in the NSViewIntegration.
        /// 
        /// CanExecute will check all of the relevant actions (buttons) to see if they 
        /// should be enabled and disable them if appropriate.
        /// </summary>
        /// <param name="widgetObject"> The widget instance that this command will be bound to.
        /// It will be enabled or disabled accordingly and watch for events configured through the
        /// cases indicating the event type. Once the event is added you are responsible 
        /// for removing it using the RemoveObserver method defined below. Use the 
        /// methods within this class to create the bindings for the type of UI 
        /// component you are binding for. </param>
        /// <param name="command"> The command from the VM that this view should be bound to.
        /// The view should inform the command of important TileEvents and the 
        /// command should notify the view of important UICommandEvents (such as
        /// change view to X).</param>
        /// <param name="eventName"> The string name of the event that you want to trigger 
        /// this command. e.g. "Click" for a button </param>
        /// <param name="eventObservable">The observable to check to enable/disable the widget.</param>
        /// <param name="canExecuteCheckFunc">The CommandBinding normally calls CanExecute on the ICommand and
        /// disables the widget if CanExecute returns false. If instead you want to disable the widget based on some arbitrary criteria,
        /// then assign that function here.</param>
        /// <param name="boolParameterExpression">The CommandBinding assumes that the 
        /// ICommand is an ActionCommand<bool> so the CommandParameter is a bool or convertible from bool. 
        /// This parameter is a Lambda expression, which will be used to create a 
        /// Func<bool> that this command will evaluate to give the bool that gets passed into CommandExecute as the parameter.
        /// e.g. () => !userEditingProfile</param>
        /// <param name="canExecuteChangedAction">This Action delegate will be called instead of the UpdateCanExecute() from the CommandBinding</param>
        public static CommandBinding<NSObject, bool> AttachObserver(this NSObject widgetObject, ICommand command, IObservable<EventPattern<EventArgs>> eventObservable, Expression<Func<bool>> boolParameterExpression, Action<bool> canExecuteChangedAction)
        {
            return new CommandBinding<NSObject, bool>(widgetObject, command, eventObservable, boolParameterExpression, canExecuteChangedAction, null, null, null);

        }

        /// <summary>
        /// Attach the specified command to the specified widget object using the given event name. 
        /// This method will add a handler to the event on add and remove it on remove to prevent 
        /// memory leaks. 
        /// 
        /// The command is added to the NSViewIntegration viewCommands dictionary making it accessable 
        /// by the event handler created when adding the NSView, no matter where in your VM it is placed.
        /// The View will only ask the viewmodel once for this list at AddTileViews in the NSViewIntegration.
        /// 
        /// CanExecute will check all of the relevant actions (buttons) to see if they 
        /// should be enabled and disable them if appropriate.
        /// </summary>
        /// <param name="widgetObject"> The widget instance that this command will be bound to.
        /// It will be enabled or disabled accordingly and watch for events configured through the
        /// cases indicating the event type. Once the event is added you are responsible 
        /// for removing it using the RemoveObserver method defined below. Use the 
        /// methods within this class to create the bindings for the type of UI 
        /// component you are binding for. </param>
        /// <param name="command"> The command from the VM that this view should be bound to.
        /// The view should inform the command of important TileEvents and the 
        /// command should notify the view of important UICommandEvents (such as
        /// change view to X).</param>
        /// <param name="eventName"> The string name of the event that you want to trigger 
        /// this command. e.g. "Click" for a button </param>
        /// <param name="eventObservable">The observable to check to enable/disable the widget.</param>
        /// <param name="widgetParamExpression">This is a Lambda expression that will be used to create a 
        /// Func<object> that will replace the bool parameter for this binding.
        /// The object returned will be passed as the parameter to Execute of the ICommand.
        /// e.g. () => myObject)</param>
        public static CommandBinding<NSObject, bool> AttachObserverWidgetParameter(this NSObject widgetObject, ICommand command, IObservable<EventPattern<EventArgs>> eventObservable, Expression<Func<object>> widgetParamExpression)
        {
            return new CommandBinding<NSObject, bool>(widgetObject, command, eventObservable, null,null, widgetParamExpression, null, null);

        }

        /// <summary>
        /// Attach the specified command to the specified widget object using the given event name. 
        /// This method will add a handler to the event on add and remove it on remove to prevent 
        /// memory leaks. 
        /// 
        /// The command is added to the NSViewIntegration viewCommands dictionary making it accessable 
        /// by the event handler created when adding the NSView, no matter where in your VM it is placed.
        /// The View will only ask the viewmodel once for this list at AddTileViews in the NSViewIntegration.
        /// 
        /// CanExecute will check all of the relevant actions (buttons) to see if they 
        /// should be enabled and disable them if appropriate.
        /// </summary>
        /// <param name="widgetObject"> The widget instance that this command will be bound to.
        /// It will be enabled or disabled accordingly and watch for events configured through the
        /// cases indicating the event type. Once the event is added you are responsible 
        /// for removing it using the RemoveObserver method defined below. Use the 
        /// methods within this class to create the bindings for the type of UI 
        /// component you are binding for. </param>
        /// <param name="command"> The command from the VM that this view should be bound to.
        /// The view should inform the command of important TileEvents and the 
        /// command should notify the view of important UICommandEvents (such as
        /// change view to X).</param>
        /// <param name="eventName"> The string name of the event that you want to trigger 
        /// this command. e.g. "Click" for a button </param>
        /// <param name="eventObservable">The observable to check to enable/disable the widget.</param>
        /// <param name="canExecuteCheckFunc">The CommandBinding normally calls CanExecute on the ICommand and
        /// disables the widget if CanExecute returns false. If instead you want to disable the widget based on some arbitrary criteria,
        /// then assign that function here.</param>
        public static CommandBinding<NSObject, bool> AttachObserver(this NSObject widgetObject, ICommand command, IObservable<EventPattern<EventArgs>> eventObservable, Func<object> canExecuteCheckFunc)
        {
            return new CommandBinding<NSObject, bool>(widgetObject, command, eventObservable, null, null, null, canExecuteCheckFunc, null);

        }

        /// <summary>
        /// Attach the specified command to the specified widget object using the given event name. 
        /// This method will add a handler to the event on add and remove it on remove to prevent 
        /// memory leaks. 
        /// 
        /// The command is added to the NSViewIntegration viewCommands dictionary making it accessable 
        /// by the event handler created when adding the NSView, no matter where in your VM it is placed.
        /// The View will only ask the viewmodel once for this list at AddTileViews in the NSViewIntegration.
        /// 
        /// CanExecute will check all of the relevant actions (buttons) to see if they 
        /// should be enabled and disable them if appropriate.
        /// </summary>
        /// <param name="widgetObject"> The widget instance that this command will be bound to.
        /// It will be enabled or disabled accordingly and watch for events configured through the
        /// cases indicating the event type. Once the event is added you are responsible 
        /// for removing it using the RemoveObserver method defined below. Use the 
        /// methods within this class to create the bindings for the type of UI 
        /// component you are binding for. </param>
        /// <param name="command"> The command from the VM that this view should be bound to.
        /// The view should inform the command of important TileEvents and the 
        /// command should notify the view of important UICommandEvents (such as
        /// change view to X).</param>
        /// <param name="eventName"> The string name of the event that you want to trigger 
        /// this command. e.g. "Click" for a button </param>
        /// <param name="eventObservable">The observable to check to enable/disable the widget.</param>
        /// <param name="canExecuteParam">Instead of assigning a Func, you can also assign a constant object here to serve as the 
        /// Func body for each query (for example, to simply set the widget to be always enabled) </param>
        public static CommandBinding<NSObject, bool> AttachObserver(this NSObject widgetObject, ICommand command, IObservable<EventPattern<EventArgs>> eventObservable, object canExecuteParam)
        {
            return new CommandBinding<NSObject, bool>(widgetObject, command, eventObservable, null, null, null, null, canExecuteParam);

        }

        /// <summary>
        /// Attach the specified command to the specified widget object using the given event name. 
        /// This method will add a handler to the event on add and remove it on remove to prevent 
        /// memory leaks. 
        /// 
        /// The command is added to the NSViewIntegration viewCommands dictionary making it accessable 
        /// by the event handler created when adding the NSView, no matter where in your VM it is placed.
        /// The View will only ask the viewmodel once for this list at AddTileViews in the NSViewIntegration.
        /// 
        /// CanExecute will check all of the relevant actions (buttons) to see if they 
        /// should be enabled and disable them if appropriate.
        /// </summary>
        /// <param name="widgetObject"> The widget instance that this command will be bound to.
        /// It will be enabled or disabled accordingly and watch for events configured through the
        /// cases indicating the event type. Once the event is added you are responsible 
        /// for removing it using the RemoveObserver method defined below. Use the 
        /// methods within this class to create the bindings for the type of UI 
        /// component you are binding for. </param>
        /// <param name="command"> The command from the VM that this view should be bound to.
        /// The view should inform the command of important TileEvents and the 
        /// command should notify the view of important UICommandEvents (such as
        /// change view to X).</param>
        /// <param name="eventName"> The string name of the event that you want to trigger 
        /// this command. e.g. "Click" for a button </param>
        /// <param name="eventObservable">The observable to check to enable/disable the widget.</param>
        /// <param name="boolParameterExpression">The CommandBinding assumes that the 
        /// ICommand is an ActionCommand<bool> so the CommandParameter is a bool or convertible from bool. 
        /// This parameter is a Lambda expression, which will be used to create a 
        /// Func<bool> that this command will evaluate to give the bool that gets passed into CommandExecute as the parameter.
        /// e.g. () => !userEditingProfile</param>
        /// <param name="widgetParamExpression">This is a Lambda expression that will be used to create a 
        /// Func<object> that will replace the bool parameter for this binding.
        /// The object returned will be passed as the parameter to Execute of the ICommand.
        /// e.g. () => myObject)</param>
        public static CommandBinding<NSObject, bool> AttachObserverWidgetParameter(this NSObject widgetObject, ICommand command, IObservable<EventPattern<EventArgs>> eventObservable, Expression<Func<bool>> boolParameterExpression, Expression<Func<object>> widgetParamExpression)
        {
            return new CommandBinding<NSObject, bool>(widgetObject, command, eventObservable, boolParameterExpression, null, widgetParamExpression, null, null);

        }

        /// <summary>
        /// Attach the specified command to the specified widget object using the given event name. 
        /// This method will add a handler to the event on add and remove it on remove to prevent 
        /// memory leaks. 
        /// 
        /// The command is added to the NSViewIntegration viewCommands dictionary making it accessable 
        /// by the event handler created when adding the NSView, no matter where in your VM it is placed.
        /// The View will only ask the viewmodel once for this list at AddTileViews in the NSViewIntegration.
        /// 
        /// CanExecute will check all of the relevant actions (buttons) to see if they 
        /// should be enabled and disable them if appropriate.
        /// </summary>
        /// <param name="widgetObject"> The widget instance that this command will be bound to.
        /// It will be enabled or disabled accordingly and watch for events configured through the
        /// cases indicating the event type. Once the event is added you are responsible 
        /// for removing it using the RemoveObserver method defined below. Use the 
        /// methods within this class to create the bindings for the type of UI 
        /// component you are binding for. </param>
        /// <param name="command"> The command from the VM that this view should be bound to.
        /// The view should inform the command of important TileEvents and the 
        /// command should notify the view of important UICommandEvents (such as
        /// change view to X).</param>
        /// <param name="eventName"> The string name of the event that you want to trigger 
        /// this command. e.g. "Click" for a button </param>
        /// <param name="eventObservable">The observable to check to enable/disable the widget.</param>
        /// <param name="boolParameterExpression">The CommandBinding assumes that the 
        /// ICommand is an ActionCommand<bool> so the CommandParameter is a bool or convertible from bool. 
        /// This parameter is a Lambda expression, which will be used to create a 
        /// Func<bool> that this command will evaluate to give the bool that gets passed into CommandExecute as the parameter.
        /// e.g. () => !userEditingProfile</param>
        /// <param name="canExecuteCheckFunc">The CommandBinding normally calls CanExecute on the ICommand and
        /// disables the widget if CanExecute returns false. If instead you want to disable the widget based on some arbitrary criteria,
        /// then assign that function here.</param>
        public static CommandBinding<NSObject, bool> AttachObserver(this NSObject widgetObject, ICommand command, IObservable<EventPattern<EventArgs>> eventObservable, Expression<Func<bool>> boolParameterExpression, Func<object> canExecuteCheckFunc)
        {
            return new CommandBinding<NSObject, bool>(widgetObject, command, eventObservable, boolParameterExpression, null, null, canExecuteCheckFunc, null);

        }

        /// <summary>
        /// Attach the specified command to the specified widget object using the given event name. 
        /// This method will add a handler to the event on add and remove it on remove to prevent 
        /// memory leaks. 
        /// 
        /// The command is added to the NSViewIntegration viewCommands dictionary making it accessable 
        /// by the event handler created when adding the NSView, no matter where in your VM it is placed.
        /// The View will only ask the viewmodel once for this list at AddTileViews in the NSViewIntegration.
        /// 
        /// CanExecute will check all of the relevant actions (buttons) to see if they 
        /// should be enabled and disable them if appropriate.
        /// </summary>
        /// <param name="widgetObject"> The widget instance that this command will be bound to.
        /// It will be enabled or disabled accordingly and watch for events configured through the
        /// cases indicating the event type. Once the event is added you are responsible 
        /// for removing it using the RemoveObserver method defined below. Use the 
        /// methods within this class to create the bindings for the type of UI 
        /// component you are binding for. </param>
        /// <param name="command"> The command from the VM that this view should be bound to.
        /// The view should inform the command of important TileEvents and the 
        /// command should notify the view of important UICommandEvents (such as
        /// change view to X).</param>
        /// <param name="eventName"> The string name of the event that you want to trigger 
        /// this command. e.g. "Click" for a button </param>
        /// <param name="eventObservable">The observable to check to enable/disable the widget.</param>
        /// <param name="boolParameterExpression">The CommandBinding assumes that the 
        /// ICommand is an ActionCommand<bool> so the CommandParameter is a bool or convertible from bool. 
        /// This parameter is a Lambda expression, which will be used to create a 
        /// Func<bool> that this command will evaluate to give the bool that gets passed into CommandExecute as the parameter.
        /// e.g. () => !userEditingProfile</param>
        /// <param name="canExecuteParam">Instead of assigning a Func, you can also assign a constant object here to serve as the 
        /// Func body for each query (for example, to simply set the widget to be always enabled) </param>
        public static CommandBinding<NSObject, bool> AttachObserver(this NSObject widgetObject, ICommand command, IObservable<EventPattern<EventArgs>> eventObservable, Expression<Func<bool>> boolParameterExpression, object canExecuteParam)
        {
            return new CommandBinding<NSObject, bool>(widgetObject, command, eventObservable, boolParameterExpression, null, null, null, canExecuteParam);

        }

        /// <summary>
        /// Attach the specified command to the specified widget object using the given event name. 
        /// This method will add a handler to the event on add and remove it on remove to prevent 
        /// memory leaks. 
        /// 
        /// The command is added to the NSViewIntegration viewCommands dictionary making it accessable 
        /// by the event handler created when adding the NSView, no matter where in your VM it is placed.
        /// The View will only ask the viewmodel once for this list at AddTileViews in the NSViewIntegration.
        /// 
        /// CanExecute will check all of the relevant actions (buttons) to see if they 
        /// should be enabled and disable them if appropriate.
        /// </summary>
        /// <param name="widgetObject"> The widget instance that this command will be bound to.
        /// It will be enabled or disabled accordingly and watch for events configured through the
        /// cases indicating the event type. Once the event is added you are responsible 
        /// for removing it using the RemoveObserver method defined below. Use the 
        /// methods within this class to create the bindings for the type of UI 
        /// component you are binding for. </param>
        /// <param name="command"> The command from the VM that this view should be bound to.
        /// The view should inform the command of important TileEvents and the 
        /// command should notify the view of important UICommandEvents (such as
        /// change view to X).</param>
        /// <param name="eventName"> The string name of the event that you want to trigger 
        /// this command. e.g. "Click" for a button </param>
        /// <param name="eventObservable">The observable to check to enable/disable the widget.</param>
        /// <param name="boolParameterExpression">The CommandBinding assumes that the 
        /// ICommand is an ActionCommand<bool> so the CommandParameter is a bool or convertible from bool. 
        /// This parameter is a Lambda expression, which will be used to create a 
        /// Func<bool> that this command will evaluate to give the bool that gets passed into CommandExecute as the parameter.
        /// e.g. () => !userEditingProfile</param>
        /// <param name="canExecuteChangedAction">This Action delegate will be called instead of the UpdateCanExecute() from the CommandBinding</param>
        /// <param name="widgetParamExpression">This is a Lambda expression that will be used to create a 
        /// Func<object> that will replace the bool parameter for this binding.
        /// The object returned will be passed as the parameter to Execute of the ICommand.
        /// e.g. () => myObject)</param>
        public static CommandBinding<NSObject, bool> AttachObserverWidgetParameter(this NSObject widgetObject, ICommand command, IObservable<EventPattern<EventArgs>> eventObservable, Expression<Func<bool>> boolParameterExpression, Action<bool> canExecuteChangedAction, Expression<Func<object>> widgetParamExpression)
        {
            return new CommandBinding<NSObject, bool>(widgetObject, command, eventObservable, boolParameterExpression, canExecuteChangedAction, widgetParamExpression, null, null);

        }

        /// <summary>
        /// Attach the specified command to the specified widget object using the given event name. 
        /// This method will add a handler to the event on add and remove it on remove to prevent 
        /// memory leaks. 
        /// 
        /// The command is added to the NSViewIntegration viewCommands dictionary making it accessable 
        /// by the event handler created when adding the NSView, no matter where in your VM it is placed.
        /// The View will only ask the viewmodel once for this list at AddTileViews in the NSViewIntegration.
        /// 
        /// CanExecute will check all of the relevant actions (buttons) to see if they 
        /// should be enabled and disable them if appropriate.
        /// </summary>
        /// <param name="widgetObject"> The widget instance that this command will be bound to.
        /// It will be enabled or disabled accordingly and watch for events configured through the
        /// cases indicating the event type. Once the event is added you are responsible 
        /// for removing it using the RemoveObserver method defined below. Use the 
        /// methods within this class to create the bindings for the type of UI 
        /// component you are binding for. </param>
        /// <param name="command"> The command from the VM that this view should be bound to.
        /// The view should inform the command of important TileEvents and the 
        /// command should notify the view of important UICommandEvents (such as
        /// change view to X).</param>
        /// <param name="eventName"> The string name of the event that you want to trigger 
        /// this command. e.g. "Click" for a button </param>
        /// <param name="eventObservable">The observable to check to enable/disable the widget.</param>
        /// <param name="boolParameterExpression">The CommandBinding assumes that the 
        /// ICommand is an ActionCommand<bool> so the CommandParameter is a bool or convertible from bool. 
        /// This parameter is a Lambda expression, which will be used to create a 
        /// Func<bool> that this command will evaluate to give the bool that gets passed into CommandExecute as the parameter.
        /// e.g. () => !userEditingProfile</param>
        /// <param name="canExecuteChangedAction">This Action delegate will be called instead of the UpdateCanExecute() from the CommandBinding</param>
        /// <param name="canExecuteCheckFunc">The CommandBinding normally calls CanExecute on the ICommand and
        /// disables the widget if CanExecute returns false. If instead you want to disable the widget based on some arbitrary criteria,
        /// then assign that function here.</param>
        public static CommandBinding<NSObject, bool> AttachObserver(this NSObject widgetObject, ICommand command, IObservable<EventPattern<EventArgs>> eventObservable, Expression<Func<bool>> boolParameterExpression, Action<bool> canExecuteChangedAction, Func<object> canExecuteCheckFunc)
        {
            return new CommandBinding<NSObject, bool>(widgetObject, command, eventObservable, boolParameterExpression, canExecuteChangedAction, null, canExecuteCheckFunc, null);

        }


        /// <summary>
        /// Attach the specified command to the specified widget object using the given event name. 
        /// This method will add a handler to the event on add and remove it on remove to prevent 
        /// memory leaks. 
        /// 
        /// The command is added to the NSViewIntegration viewCommands dictionary making it accessable 
        /// by the event handler created when adding the NSView, no matter where in your VM it is placed.
        /// The View will only ask the viewmodel once for this list at AddTileViews in the NSViewIntegration.
        /// 
        /// CanExecute will check all of the relevant actions (buttons) to see if they 
        /// should be enabled and disable them if appropriate.
        /// </summary>
        /// <param name="widgetObject"> The widget instance that this command will be bound to.
        /// It will be enabled or disabled accordingly and watch for events configured through the
        /// cases indicating the event type. Once the event is added you are responsible 
        /// for removing it using the RemoveObserver method defined below. Use the 
        /// methods within this class to create the bindings for the type of UI 
        /// component you are binding for. </param>
        /// <param name="command"> The command from the VM that this view should be bound to.
        /// The view should inform the command of important TileEvents and the 
        /// command should notify the view of important UICommandEvents (such as
        /// change view to X).</param>
        /// <param name="eventName"> The string name of the event that you want to trigger 
        /// this command. e.g. "Click" for a button </param>
        /// <param name="eventObservable">The observable to check to enable/disable the widget.</param>
        /// <param name="boolParameterExpression">The CommandBinding assumes that the 
        /// ICommand is an ActionCommand<bool> so the CommandParameter is a bool or convertible from bool. 
        /// This parameter is a Lambda expression, which will be used to create a 
        /// Func<bool> that this command will evaluate to give the bool that gets passed into CommandExecute as the parameter.
        /// e.g. () => !userEditingProfile</param>
        /// <param name="canExecuteChangedAction">This Action delegate will be called instead of the UpdateCanExecute() from the CommandBinding</param>
        /// <param name="canExecuteParam">Instead of assigning a Func, you can also assign a constant object here to serve as the 
        /// Func body for each query (for example, to simply set the widget to be always enabled) </param>
        public static CommandBinding<NSObject, bool> AttachObserver(this NSObject widgetObject, ICommand command, IObservable<EventPattern<EventArgs>> eventObservable, Expression<Func<bool>> boolParameterExpression, Action<bool> canExecuteChangedAction, object canExecuteParam)
        {
            return new CommandBinding<NSObject, bool>(widgetObject, command, eventObservable, boolParameterExpression, canExecuteChangedAction, null, null, canExecuteParam);

        }
    }
}
