using System.Reactive.Disposables;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

namespace Velbebex.Services.Dialogs
{
    /// <summary>
    /// The dialog service a platform derives from: it holds the event publisher, the view locator
    /// and the synchronizer, and leaves showing the view to the platform.
    /// </summary>
    public abstract class DialogServiceBase : IDialogService
    {
        protected DialogServiceBase(IEventPublisher eventPublisher)
        {
            EventPublisher = eventPublisher;
        }

        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();

        protected IEventPublisher EventPublisher { get; }

        protected IViewLocator ViewLocator => VelbebexIoC.Default.Resolve<IViewLocator>();

        protected ISynchronizer Synchronizer => VelbebexIoC.Default.Resolve<ISynchronizer>();

        public void Show(ViewModelBase viewModel)
        {
            PlatformSpecificShow(viewModel);
        }

        public Result ShowModal(ViewModelBase viewModel)
        {
            return PlatformSpecificShowModal(viewModel);
        }

        protected abstract void PlatformSpecificShow(ViewModelBase vm);

        protected abstract Result PlatformSpecificShowModal(ViewModelBase vm);
    }
}
