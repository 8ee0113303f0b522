using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Resources;
using Velbebex.MVVM.Base;

namespace Velbebex.MVVM.Resources
{
    /// <summary>
    /// Looks localisation keys up in the resources for the current culture, and keeps localised
    /// widget properties up to date. No string table came with the code: where a key is not
    /// found, the key itself is shown, and an image property gets no bytes (a blank image).
    /// The culture is the application's one, shared by every localiser whatever name it was
    /// resolved under, so a change reaches all of them.
    /// </summary>
    public class Localizer
    {
        private static readonly ISubject<CultureInfo> SharedCultureChanged = Subject.Synchronize(new Subject<CultureInfo>());
        private static CultureInfo _culture = CultureInfo.CurrentUICulture;

        private static readonly string[] LiteralMarks = { "{}", "\\{}" };

        private readonly ResourceManager _resources;

        public Localizer()
            : this(null)
        {
        }

        public Localizer(ResourceManager resources)
        {
            _resources = resources;
        }

        public IObservable<CultureInfo> CultureChanged => SharedCultureChanged.AsObservable();

        public CultureInfo Culture
        {
            get { return _culture; }
            set
            {
                if (value == null || value.Equals(_culture))
                    return;
                _culture = value;
                SharedCultureChanged.OnNext(value);
            }
        }

        public string GetString(string key)
        {
            return Find(key) as string ?? key;
        }

        /// <summary>
        /// The resource under the key, or the key itself when there is none.
        /// </summary>
        public object GetObject(string key)
        {
            return Find(key) ?? key;
        }

        public IDisposable Localize(object widget, Expression<Func<object>> widgetProperty, string path, Func<object, object> setup)
        {
            return Bind(widgetProperty, type => setup(Lookup(path, type)), null, null);
        }

        /// <summary>
        /// The localised text under the path, formatted with the values of the parameters.
        /// </summary>
        public IDisposable Localize(object widget, Expression<Func<object>> widgetProperty, string path, ViewModelBase context, Expression<Func<object>>[] formatParameters)
        {
            return Bind(widgetProperty, type => string.Format(Culture, GetString(path), Values(formatParameters)), context, formatParameters);
        }

        /// <summary>
        /// The resource under the path formatted with the values of the parameters, passed
        /// through the setup.
        /// </summary>
        public IDisposable Localize(object widget, Expression<Func<object>> widgetProperty, Func<object, object> setup, string path, ViewModelBase context, Expression<Func<object>>[] formatParameters)
        {
            return Bind(widgetProperty, type => setup(Lookup(string.Format(Culture, path, Values(formatParameters)), type)), context, formatParameters);
        }

        /// <summary>
        /// The resource under the key that the conversion makes of the values of the parameters.
        /// </summary>
        public IDisposable Localize(object widget, Expression<Func<object>> widgetProperty, ViewModelBase context, Expression<Func<object>>[] formatParameters, Func<object[], string> convertFunc)
        {
            return Bind(widgetProperty, type => Lookup(convertFunc(Values(formatParameters)), type), context, formatParameters);
        }

        private object Find(string key)
        {
            // Text marked with a leading "{}" (or "\{}") is no key: it is shown as it is, unmarked.
            var mark = key == null ? null : LiteralMarks.FirstOrDefault(m => key.StartsWith(m, StringComparison.Ordinal));
            if (mark != null)
                return key.Substring(mark.Length);
            if (key == null || _resources == null)
                return null;
            try
            {
                return _resources.GetObject(key, Culture);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }

        /// <summary>
        /// The resource under the key; when there is none, the key for a text property and no
        /// bytes for any other.
        /// </summary>
        private object Lookup(string key, Type propertyType)
        {
            return Find(key) ?? (propertyType.IsAssignableFrom(typeof(string)) ? (object)key : Array.Empty<byte>());
        }

        private static object[] Values(Expression<Func<object>>[] parameters)
        {
            return (parameters ?? new Expression<Func<object>>[0]).Select(p => p.Compile()()).ToArray();
        }

        /// <summary>
        /// Writes the value now, on each culture change and on each change of a parameter's
        /// property on the context.
        /// </summary>
        private IDisposable Bind(Expression<Func<object>> widgetProperty, Func<Type, object> value, ViewModelBase context, Expression<Func<object>>[] parameters)
        {
            var property = MemberAccess.From(widgetProperty);
            Action apply = () => property.Set(value(property.Type));
            apply();

            var subscriptions = new CompositeDisposable(CultureChanged.Subscribe(_ => apply()));
            if (context != null && parameters != null && parameters.Length > 0)
            {
                var names = parameters.Select(p => MemberAccess.TryFrom(p)?.Name).Where(n => n != null).ToList();
                subscriptions.Add(context.WhenPropertyChanged.Where(names.Contains).Subscribe(_ => apply()));
            }
            return subscriptions;
        }
    }
}
