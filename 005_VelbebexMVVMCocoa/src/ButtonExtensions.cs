/*
 * Turns the button's Activated event into an observable and pairs it with the command in a
 * CommandBinding.
 */
using AppKit;
using Velbebex.MVVM.Binding;
using System;
using System.Windows.Input;
using Foundation;
using System.Linq.Expressions;
using System.Reactive.Linq;

namespace Velbebex.MVVM.Cocoa
{
    public static class ButtonExtensions
    {
        public static CommandBinding<NSObject, bool> AttachObserver(this NSButton button, ICommand command)
        {
            // The add and remove lambdas attach the handler only while the observable is
            // subscribed, and detach it when the subscription ends.
            var observable = Observable.FromEventPattern<EventHandler, EventArgs>(handler => button.Activated += handler, handler => button.Activated -= handler);
            // The fourth slot, where the other overloads pass the bool parameter expression, reads
            // the button's Enabled state; the other optional slots stay null.
            return new CommandBinding<NSObject, bool>(button, command, observable, () => button.Enabled, null, null, null, null);
        }
    }
}
