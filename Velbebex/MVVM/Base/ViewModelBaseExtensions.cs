using System;
using System.Linq.Expressions;
using System.Reactive.Linq;

namespace Velbebex.MVVM.Base
{
    public static class ViewModelBaseExtensions
    {
        /// <summary>
        /// Calls the action with the property's new value each time the view model raises a
        /// change of it. Only later changes are passed on, not the current value. Disposing the
        /// result stops the calls.
        /// </summary>
        public static IDisposable AttachMethodUp<TViewModel, TProp>(this TViewModel viewModel, Expression<Func<TProp>> property, Action<TProp> action)
            where TViewModel : ViewModelBase
        {
            var name = MemberAccess.From(property).Name;
            var getter = property.Compile();
            return viewModel.WhenPropertyChanged
                .Where(changed => changed == name)
                .Subscribe(_ => action(getter()));
        }
    }
}
