using System.Linq;
using System.Reflection;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels
{
    public static class CommandStateExtensions
    {
        /// <summary>
        /// Tells the buttons bound to the view model's commands that whether they can run may
        /// have changed.
        /// </summary>
        public static void RaiseCommandsCanExecuteChanged(this ViewModelBase viewModel)
        {
            foreach (var command in viewModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                         .Where(p => p.GetIndexParameters().Length == 0)
                         .Select(p => p.GetValue(viewModel))
                         .OfType<ActionCommand<object>>())
                command.RaiseCanExecuteChanged();
        }
    }
}
