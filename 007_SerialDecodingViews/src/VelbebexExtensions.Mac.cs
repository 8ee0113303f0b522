using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using AppKit;
using Foundation;
using Velbebex.MVVM.Binding;

namespace SerialDecodingViews
{
	/// <summary>
	/// Extends the Mac framework to support binding VelbebexMVVM objects.
	/// </summary>
	public static class CommandBindingExtensions
	{
		/// <summary>
		/// Bind the specified <see cref="NSButton"/> instance using the specified
		/// <see cref="ICommand"/>. The button will be enabled when the command <see cref="ICommand.CanExecute"/>
		/// and disabled when it cannot execute. Clicking the button when it is enabled will invoke the commands
		/// <see cref="ICommand.Execute"/> instance.
		/// </summary>
		/// <typeparam name="TNSButton">The type of the ns object.</typeparam>
		/// <param name="button">An instance of a <see cref="NSButton"/>.</param>
		/// <param name="commandInput">An instance of a <see cref="ICommand"/>.</param>
		/// <returns>A new <see cref="CommandBinding{TSource,TProperty}"/> mapping between the button, the command and the button's enabled state.</returns>
		public static CommandBinding<NSObject, bool> BindCommand<TNSButton>(this TNSButton button, ICommand commandInput)
			where TNSButton : NSButton, IButtonControl
		{
			// The getter reads the live Enabled state of the button; no setter is passed, so the
			// binding decides how the enabled state is applied.
			return new CommandBinding<NSObject, bool>(
				button,
				commandInput,
				GetObservableEventsForLastCommand(button),
				() => button.Enabled);
		}

		/// <summary>
		/// Bind the specified <see cref="NSButton"/> instance using the specified
		/// <see cref="ICommand"/>. The button will be enabled when the command <see cref="ICommand.CanExecute"/>
		/// and disabled when it cannot execute. Clicking the button when it is enabled will invoke the commands
		/// <see cref="ICommand.Execute"/> instance.
		/// </summary>
		/// <typeparam name="TNSButton">The type of the ns object.</typeparam>
		/// <param name="button">An instance of a <see cref="NSButton"/>.</param>
		/// <param name="commandInput">An instance of a <see cref="ICommand"/>.</param>
		/// <param name="enabledSetter">An Action used to set/store the value of Enabled.</param>
		/// <returns>A new <see cref="CommandBinding{TSource,TProperty}"/> mapping between the button, the command and the button's enabled state.</returns>
		public static CommandBinding<NSObject, bool> BindCommand<TNSButton>(this TNSButton button, ICommand commandInput, Action<bool> enabledSetter)
			where TNSButton : NSButton, IButtonControl
		{
			// Same as the overload above, but enabledSetter is handed to the binding so the caller
			// controls how the enabled state is written or stored.
			return new CommandBinding<NSObject, bool>(
				button,
				commandInput,
				GetObservableEventsForLastCommand(button),
				() => button.Enabled, enabledSetter);
		}

		/// <summary>
		/// Gets the observable events for last command property.
		/// </summary>
		/// <param name="source">An instance of an <see cref="IButtonControl"/>.</param>
		/// <returns>An observable sequence of the source's click events.</returns>
		private static IObservable<EventPattern<EventArgs>> GetObservableEventsForLastCommand(this IButtonControl source)
		{
			// Nothing is attached to Clicked until the sequence is subscribed; disposing the
			// subscription detaches the handler, so the button keeps no reference to the binding
			// afterwards.
			return Observable.FromEventPattern<EventHandler, EventArgs>(
				handler => source.Clicked += handler,
				handler => source.Clicked -= handler);
		}
	}
}
