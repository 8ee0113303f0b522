using System;
using System.Threading;

namespace Velbebex.Helpers.Reactive
{
    /// <summary>
    /// Holds one pending request, such as a tab being torn off or docked, so that the views built
    /// for it meanwhile can take the requesting object over. The request's action runs on the
    /// next turn of the main loop, and the request is then dropped when it was registered to be.
    /// </summary>
    public class RequestRegister<T> where T : class
    {
        public T Request { get; private set; }

        public void RegisterRequest(T request, Action action, bool clearWhenDone)
        {
            Request = request;
            void Complete()
            {
                action?.Invoke();
                if (clearWhenDone && ReferenceEquals(Request, request))
                    Request = null;
            }
            var context = SynchronizationContext.Current;
            if (context == null)
                Complete();
            else
                context.Post(_ => Complete(), null);
        }
    }
}
