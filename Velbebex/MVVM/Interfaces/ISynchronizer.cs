using System;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>
    /// Moves work to the main (UI) thread or to the background.
    /// </summary>
    public interface ISynchronizer
    {
        IScheduler MainScheduler { get; }

        bool IsOnUiThread();

        void InvokeOnMainThread(Action action);

        Task<T> InvokeOnMainThreadAsync<T>(Func<T> function);

        void InvokeInBackground(Action action, string name);
    }
}
