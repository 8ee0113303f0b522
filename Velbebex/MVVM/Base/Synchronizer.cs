using System;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// Runs work on the main scheduler or the background scheduler. The main thread is the one
    /// the main scheduler runs its work on: a synchronizer over a synchronization context,
    /// made on a thread that has one (the main loop's), knows it at once, any other learns it from the
    /// first work item that runs there. Exceptions thrown by work that has no caller to return to go to the handler.
    /// </summary>
    public class Synchronizer : ISynchronizer
    {
        private readonly IScheduler _backgroundScheduler;
        private readonly Action<Exception> _exceptionHandler;
        private int _mainThreadId;

        public Synchronizer(IScheduler mainScheduler, IScheduler backgroundScheduler, Action<Exception> exceptionHandler)
        {
            MainScheduler = mainScheduler;
            _backgroundScheduler = backgroundScheduler;
            _exceptionHandler = exceptionHandler;
            if (mainScheduler is SynchronizationContextScheduler && SynchronizationContext.Current != null)
                NoteMainThread();
            MainScheduler.Schedule(NoteMainThread);
        }

        public IScheduler MainScheduler { get; }

        public bool IsOnUiThread()
        {
            return Volatile.Read(ref _mainThreadId) == Environment.CurrentManagedThreadId;
        }

        /// <summary>
        /// Runs the action at once on the main thread, otherwise queues it there and returns.
        /// </summary>
        public void InvokeOnMainThread(Action action)
        {
            if (IsOnUiThread())
                Run(action);
            else
                MainScheduler.Schedule(() => { NoteMainThread(); Run(action); });
        }

        public Task<T> InvokeOnMainThreadAsync<T>(Func<T> function)
        {
            if (IsOnUiThread())
                return Evaluate(function);
            var completion = new TaskCompletionSource<T>();
            MainScheduler.Schedule(() =>
            {
                NoteMainThread();
                try { completion.SetResult(function()); }
                catch (Exception e) { completion.SetException(e); }
            });
            return completion.Task;
        }

        /// <summary>
        /// Queues the action on the background scheduler; the name only labels the work.
        /// </summary>
        public void InvokeInBackground(Action action, string name)
        {
            _backgroundScheduler.Schedule(() => Run(action));
        }

        private static Task<T> Evaluate<T>(Func<T> function)
        {
            try { return Task.FromResult(function()); }
            catch (Exception e) { return Task.FromException<T>(e); }
        }

        private void NoteMainThread()
        {
            Volatile.Write(ref _mainThreadId, Environment.CurrentManagedThreadId);
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (_exceptionHandler != null)
            {
                _exceptionHandler(e);
            }
        }
    }
}
