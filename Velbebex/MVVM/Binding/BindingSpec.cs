using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.MVVM.Binding
{
    /// <summary>
    /// Binds a property of a view object to a property of a view model. View-model changes are
    /// written to the view property as they are raised; each event of the view's observable
    /// writes the view property back to the view model. Neither side is copied when the binding
    /// is made. Disposing the binding ends both.
    /// </summary>
    public class BindingSpec<TSource, TProp> : IDisposable
    {
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
        private readonly MemberAccess _viewProperty;
        private readonly MemberAccess _viewModelProperty;
        private bool _updating;

        public BindingSpec(TSource source,
                           Expression<Func<TProp>> sourceProperty,
                           IObservable<EventPattern<EventArgs>> sourceChanged,
                           ViewModelBase viewModel,
                           Expression<Func<object>> viewModelProperty,
                           BindingDirection direction = BindingDirection.TwoWay)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));
            _viewProperty = MemberAccess.From(sourceProperty);
            _viewModelProperty = MemberAccess.From(viewModelProperty);

            if (direction != BindingDirection.OneWayToSource)
                _subscriptions.Add(viewModel.WhenPropertyChanged
                    .Where(name => name == _viewModelProperty.Name)
                    .Subscribe(_ => Copy(_viewModelProperty, _viewProperty)));
            if (direction != BindingDirection.OneWay && sourceChanged != null)
                _subscriptions.Add(sourceChanged.Subscribe(_ => Copy(_viewProperty, _viewModelProperty)));
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        private void Copy(MemberAccess from, MemberAccess to)
        {
            // A write that raises the other side's change would come straight back.
            if (_updating)
                return;
            if (!ValueConversion.TryConvert(from.Get(), to.Type, out var value))
                return;
            _updating = true;
            try
            {
                to.Set(value);
            }
            finally
            {
                _updating = false;
            }
        }
    }
}
