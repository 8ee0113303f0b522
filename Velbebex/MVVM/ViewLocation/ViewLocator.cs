/*
 * Maps view-model types to view types and builds a view with the first public constructor that
 * accepts the given arguments. Registration and lookup share one concurrent dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace Velbebex.MVVM.ViewLocation
{
    public class ViewLocator : IViewLocator
    {
        private readonly ConcurrentDictionary<Type, Type> _views = new ConcurrentDictionary<Type, Type>();

        public object MainView { get; set; }

        public void Register<TViewModel, TView>()
        {
            // Registering the view model again replaces its view type.
            _views[typeof(TViewModel)] = typeof(TView);
        }

        public bool IsRegistered(Type viewModelType)
        {
            return _views.ContainsKey(viewModelType);
        }

        public object CreateView(Type viewModelType, params object[] arguments)
        {
            if (!_views.TryGetValue(viewModelType, out var viewType))
                return null;
            // A null array, as CreateView(type, null) passes it, becomes one null argument in the
            // view-model slot.
            arguments = arguments ?? new object[] { null };
            var constructor = viewType.GetConstructors().FirstOrDefault(c => Accepts(c, arguments))
                ?? throw new InvalidOperationException($"{viewType.FullName} has no constructor taking the {arguments.Length} arguments given for {viewModelType.FullName}");
            return constructor.Invoke(arguments);
        }

        private static bool Accepts(ConstructorInfo constructor, object[] arguments)
        {
            var parameters = constructor.GetParameters();
            // A null argument fits any parameter that is not a value type; every other argument
            // must be an instance of its parameter's type.
            return parameters.Length == arguments.Length
                && parameters.Zip(arguments, (p, a) => a == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(a)).All(ok => ok);
        }
    }
}
