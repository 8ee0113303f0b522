using System;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.Services.Extensions
{
    public static class SynchronizerExtensions
    {
        /// <summary>
        /// Runs the action on the main thread and returns once it has run.
        /// </summary>
        public static void ExecuteOnMainThreadBlocking(this ISynchronizer synchronizer, Action action)
        {
            if (synchronizer.IsOnUiThread())
            {
                action();
                return;
            }
            synchronizer.InvokeOnMainThreadAsync(() =>
            {
                action();
                return 0;
            }).Wait();
        }
    }
}
