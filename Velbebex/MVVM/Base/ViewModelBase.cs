using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// Base of the view models. A property change is raised both as
    /// <see cref="PropertyChanged"/> and on <see cref="WhenPropertyChanged"/>, which gives the
    /// name of the changed property.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        private readonly ISubject<string> _propertyChanged = Subject.Synchronize(new Subject<string>());
        private readonly CompositeDisposable _shouldDispose = new CompositeDisposable();

        public event PropertyChangedEventHandler PropertyChanged;

        public IObservable<string> WhenPropertyChanged => _propertyChanged.AsObservable();

        private readonly ISubject<string> _errorsChanged = Subject.Synchronize(new Subject<string>());
        private readonly Dictionary<string, IList<string>> _errors = new Dictionary<string, IList<string>>();

        /// <summary>
        /// Gives the name of a property whose errors changed.
        /// </summary>
        public IObservable<string> WhenErrorsChanged => _errorsChanged.AsObservable();

        /// <summary>
        /// The errors of the property; null when none were ever set for it.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            lock (_errors)
                return _errors.TryGetValue(propertyName, out var errors) ? errors : null;
        }

        /// <summary>
        /// Replaces the errors of the property (an empty list clears them) and raises the change.
        /// </summary>
        public void SetErrors(string propertyName, IList<string> errors)
        {
            lock (_errors)
                _errors[propertyName] = errors;
            _errorsChanged.OnNext(propertyName);
        }

        public bool IsDisposed { get; private set; }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            _propertyChanged.OnNext(propertyName);
        }

        /// <summary>
        /// Stores the value and raises the change when it differs from the stored one.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Raises a change of every public property, so whatever is bound to the view model
        /// takes its current values.
        /// </summary>
        public virtual void Invalidate()
        {
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                RaisePropertyChanged(property.Name);
        }

        /// <summary>
        /// Ties what a view made for this view model (its subscriptions, or the view itself) to
        /// the view model's life: it is disposed with the view model.
        /// </summary>
        public void ShouldDispose(IDisposable disposable)
        {
            _shouldDispose.Add(disposable);
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            Dispose(true);
            _shouldDispose.Dispose();
            _propertyChanged.OnCompleted();
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
