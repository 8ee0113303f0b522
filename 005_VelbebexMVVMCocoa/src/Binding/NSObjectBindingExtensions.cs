/*
 * Provides extension methods that build an NSObjectBindingSpec from a view object, an expression
 * for a view property, an optional observable of view changes and an expression for a view-model
 * property, and each method picks a binding direction. The generic NSObject methods come in two
 * argument orders: the view model goes either after the change observable or right after the view
 * object, and both orders produce the same spec. AttachProperty keeps the spec's default two-way
 * direction, AttachPropertyDown asks for one-way-to-source, and AttachPropertyUp asks for one-way
 * with no change observable. The NSTextField and NSTextFieldCell helpers supply StringValue as the
 * view property, and where an observable is needed they build it from the field's Changed event.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Binding;
using Velbebex.MVVM.Cocoa.Binding;

namespace Velbebex.MVVM.Cocoa.Binding
{
    /// <summary>
    /// Holds no state; every method constructs a new spec and returns it.
    /// </summary>
    public static class NSObjectBindingExtensions
    {

        /// <summary>
        /// Binds a property of the view to the property of the view model.
        /// </summary>
        /// <returns>The property.</returns>
        /// <param name="viewObject">The view object.</param>
        /// <param name="viewObjectProperty">A property on the view object.</param>
        /// <param name="eventObservable">An observable to listen for changes to the view object.</param>
        /// <param name="viewModel">The view model</param>
        /// <param name="viewModelProperty">A property on the view model.</param>
        public static NSObjectBindingSpec<TProp> AttachProperty<TProp>(this NSObject viewObject,
                                                            Expression<Func<TProp>> viewObjectProperty,
                                                            IObservable<EventPattern<EventArgs>> eventObservable,
                                                            ViewModelBase viewModel,
                                                            Expression<Func<object>> viewModelProperty)
        {
            // No direction is passed, so the spec constructor's default of BindingDirection.TwoWay
            // applies.
            return new NSObjectBindingSpec<TProp>(viewObject,
                                                   viewObjectProperty,
                                                   eventObservable,
                                                   viewModel,
                                                   viewModelProperty);
        }

        /// <summary>
        /// Same result as the overload above, with the view model moved to second place so call
        /// sites can name it before the property expressions.
        /// </summary>
        public static NSObjectBindingSpec<TProp> AttachProperty<TProp>(this NSObject viewObject,
                                                            ViewModelBase vm,
                                                            Expression<Func<TProp>> viewObjectProperty,
                                                            IObservable<EventPattern<EventArgs>> eventObservable,
                                                            Expression<Func<object>> viewModelProperty)
        {
            // Passes the view model second, which matches the NSObjectBindingSpec constructor that
            // reorders its arguments and forwards them.
            return new NSObjectBindingSpec<TProp>(viewObject,
                                                   vm,
                                                   viewObjectProperty,
                                                   eventObservable,
                                                   viewModelProperty);
        }


        /// <summary>
        /// Binds a property of the view to a property of the view model in one-way-to-source mode.
        /// </summary>
        /// <returns>The property.</returns>
        /// <param name="viewObject">The view object.</param>
        /// <param name="viewObjectProperty">A property on the view object.</param>
        /// <param name="eventObservable">An observable to listen for changes to the view object.</param>
        /// <param name="viewModel">The view model</param>
        /// <param name="viewModelProperty">A property on the view model.</param>
        public static NSObjectBindingSpec<TProp> AttachPropertyDown<TProp>(this NSObject viewObject,
                                                            Expression<Func<TProp>> viewObjectProperty,
                                                            IObservable<EventPattern<EventArgs>> eventObservable,
                                                            ViewModelBase viewModel,
                                                            Expression<Func<object>> viewModelProperty)
        {
            // Only the direction differs from AttachProperty: OneWayToSource replaces the TwoWay
            // default, and the change observable is still passed through.
            return new NSObjectBindingSpec<TProp>(viewObject,
                                                  viewObjectProperty,
                                                  eventObservable,
                                                  viewModel,
                                                  viewModelProperty, BindingDirection.OneWayToSource);
        }
        /// <summary>
        /// Reordered twin of the AttachPropertyDown above; it builds the same one-way-to-source
        /// spec with the view model given right after the view object.
        /// </summary>
        public static NSObjectBindingSpec<TProp> AttachPropertyDown<TProp>(this NSObject viewObject,
                                                            ViewModelBase vm,
                                                            Expression<Func<TProp>> viewObjectProperty,
                                                            IObservable<EventPattern<EventArgs>> eventObservable,
                                                            Expression<Func<object>> viewModelProperty)
        {
            return new NSObjectBindingSpec<TProp>(viewObject,
                                                  vm,
                                                   viewObjectProperty,
                                                   eventObservable,
                                                   viewModelProperty,
                                                   BindingDirection.OneWayToSource);
        }


        /// <summary>
        /// Binds a property of the view to a property of the view model in one-way mode.
        /// </summary>
        /// <returns>The property.</returns>
        /// <param name="viewObject">The view object.</param>
        /// <param name="viewObjectProperty">A property on the view object.</param>
        /// <param name="eventObservable">An observable to listen for changes to the view object.</param>
        /// <param name="viewModel">The view model</param>
        /// <param name="viewModelProperty">A property on the view model.</param>
        public static NSObjectBindingSpec<TProp> AttachPropertyUp<TProp>(this NSObject viewObject,
                                                            Expression<Func<TProp>> viewObjectProperty,
                                                            ViewModelBase viewModel,
                                                            Expression<Func<object>> viewModelProperty)
        {
            // Null fills the event observable slot; across these methods, OneWay is the only
            // direction paired with a null observable.
            return new NSObjectBindingSpec<TProp>(viewObject,
                                                   viewObjectProperty,
                                                   null,
                                                   viewModel,
                                                   viewModelProperty, BindingDirection.OneWay);
        }

        /// <summary>
        /// Reordered form of the AttachPropertyUp above, taking the view model right after the view
        /// object and needing no observable.
        /// </summary>
        public static NSObjectBindingSpec<TProp> AttachPropertyUp<TProp>(this NSObject viewObject,
                                                                          ViewModelBase vm,
                                                                          Expression<Func<TProp>> viewObjectProperty,
                                                                          Expression<Func<object>> viewModelProperty)
        {
            return new NSObjectBindingSpec<TProp>(viewObject,
                                                  vm,
                                                   viewObjectProperty,
                                                   null,
                                                   viewModelProperty,
                                                   BindingDirection.OneWay);
        }

        // Setup for NSTextField-specific properties
        public static NSObjectBindingSpec<System.String> AttachProperty(this NSTextField textField,
                                                           ViewModelBase vm,
                                                           Expression<Func<object>> viewModelProperty)
        {
            // The explicit String type argument and the four arguments select the generic NSObject
            // overload with the view model second, not this method again. Rx's FromEventPattern
            // adds a handler to Changed only when something subscribes and removes it when that
            // subscription is disposed, so building the spec adds no handler by itself.
            return textField.AttachProperty<System.String>(vm,
                                                            () => textField.StringValue,
                                                            Observable.FromEventPattern<EventHandler, EventArgs>(ap => textField.Changed += ap, aq => textField.Changed -= aq),
                                                            viewModelProperty);
        }

        /// <summary>
        /// Uses the same StringValue expression and Changed-based observable as the two-way helper,
        /// handed to the reordered AttachPropertyDown.
        /// </summary>
        public static NSObjectBindingSpec<String> AttachPropertyDown(this NSTextField textField,
                                                            ViewModelBase vm,
                                                            Expression<Func<object>> viewModelProperty)
        {
            // Each call creates its own observable, so two specs on one field each get their own
            // Changed handler once subscribed.
            return textField.AttachPropertyDown<System.String>(vm,
                                                                 () => textField.StringValue,
                                                                 Observable.FromEventPattern<EventHandler, EventArgs>(ap => textField.Changed += ap, aq => textField.Changed -= aq),
                                                                 viewModelProperty);
        }

        /// <summary>
        /// No Changed observable is built here, because the OneWay overload it calls takes none.
        /// </summary>
        public static NSObjectBindingSpec<String> AttachPropertyUp(this NSTextField textField,
                                                                    ViewModelBase vm,
                                                                    Expression<Func<object>> viewModelProperty)
        {
            // TProp is inferred as String from the StringValue lambda, and the four arguments pick
            // the generic overload with the view model second.
            return textField.AttachPropertyUp(vm,
                                              () => textField.StringValue,
                                              viewModelProperty);
        }

        /// <summary>
        /// The only cell-specific helper; it mirrors the NSTextField AttachPropertyUp but reads the
        /// cell's StringValue.
        /// </summary>
        public static NSObjectBindingSpec<String> AttachPropertyUp(this NSTextFieldCell cellObject,
                                                                    ViewModelBase vm,
                                                                    Expression<Func<object>> viewModelProperty)
        {
            // Resolves to the generic NSObject overload, since NSTextFieldCell derives from
            // NSObject through NSCell.
            return cellObject.AttachPropertyUp(vm,
                                              () => cellObject.StringValue,
                                              viewModelProperty);
        }

    }
}
