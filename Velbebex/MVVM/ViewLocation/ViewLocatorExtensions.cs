namespace Velbebex.MVVM.ViewLocation
{
    public static class ViewLocatorExtensions
    {
        /// <summary>
        /// Creates the view registered for TViewModel, given the view model.
        /// </summary>
        public static object CreateView<TViewModel>(this IViewLocator viewLocator, TViewModel viewModel)
        {
            return viewLocator.CreateView(typeof(TViewModel), viewModel);
        }
    }
}
