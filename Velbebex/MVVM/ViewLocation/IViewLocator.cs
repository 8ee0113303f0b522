using System;

namespace Velbebex.MVVM.ViewLocation
{
    /// <summary>
    /// Maps view-model types to the views that show them.
    /// </summary>
    public interface IViewLocator
    {
        /// <summary>
        /// The application's main view, set by the main window when it is made.
        /// </summary>
        object MainView { get; set; }

        void Register<TViewModel, TView>();

        bool IsRegistered(Type viewModelType);

        /// <summary>
        /// Makes the view registered for the view-model type, passing the arguments (the view
        /// model first) to its constructor; null when no view is registered for the type.
        /// </summary>
        object CreateView(Type viewModelType, params object[] arguments);
    }
}
