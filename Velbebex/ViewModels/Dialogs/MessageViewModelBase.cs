using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Base of the view models of message windows: the window closes once the message has
    /// finished.
    /// </summary>
    public abstract class MessageViewModelBase : ViewModelBase
    {
        private bool hasFinished;

        public bool HasFinished
        {
            get => hasFinished;
            private set => SetProperty(ref hasFinished, value);
        }

        protected void Finish()
        {
            HasFinished = true;
        }
    }
}
