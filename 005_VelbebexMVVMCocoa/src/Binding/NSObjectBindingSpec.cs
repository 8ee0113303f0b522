/*
 * Specializes the generic BindingSpec for AppKit by fixing the view type to NSObject and leaving
 * the property value type TProp open. Both constructors reach the base constructor with the same
 * six values; the second only reorders its parameters so the view model follows the view object,
 * then chains to the first. When no direction is given, both use BindingDirection.TwoWay.
 */
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Binding;
using System;
using System.Linq.Expressions;
using System.Reactive;
using AppKit;
using Foundation;
using System.Reactive.Linq;

namespace Velbebex.MVVM.Cocoa.Binding
{
    /// <summary>
    /// Adds no members of its own; all binding behavior comes from BindingSpec.
    /// </summary>
    public class NSObjectBindingSpec<TProp> : BindingSpec<NSObject, TProp>
    {
        /// <summary>
        /// The TwoWay default is what the AttachProperty extensions rely on, since they pass no
        /// direction.
        /// </summary>
        public NSObjectBindingSpec(NSObject viewObject,
                                    Expression<Func<TProp>> viewObjectProperty,
                                    IObservable<EventPattern<EventArgs>> eventObservable,
                                    ViewModelBase viewModel,
                                    Expression<Func<object>> viewModelProperty,
                                    BindingDirection mode = BindingDirection.TwoWay) : base(viewObject,
                                                            viewObjectProperty,
                                                            eventObservable,
                                                            viewModel,
                                                            viewModelProperty,
                                                            mode)
        { }

        /// <summary>
        /// Chains through this(...) rather than base(...), so the mapping onto the base constructor
        /// lives only in the first constructor.
        /// </summary>
        public NSObjectBindingSpec(NSObject viewObject,
                                    ViewModelBase vm,
                                    Expression<Func<TProp>> viewObjectProperty,
                                    IObservable<EventPattern<EventArgs>> eventObservable,
                                    Expression<Func<object>> viewModelProperty,
                                    BindingDirection mode = BindingDirection.TwoWay) : this(viewObject, viewObjectProperty, eventObservable, vm, viewModelProperty, mode)
        {
        }
    }
}
