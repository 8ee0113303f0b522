/*
 * Works like the squared PropertyCommandBinding but on a rounded outline cell, with a shorter base
 * constructor call. It binds an ICommand and a bool view-model property: selecting the cell while
 * the property is false runs the command. Tracked property changes set the selection, and
 * CanExecuteChanged sets the enabled state. Both streams are observed on the synchronizer's
 * MainScheduler and are released together on Dispose.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows.Input;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace SerialDecodingViews
{
    public class PropertyCommandBindingLite<TViewModel> : RoundedOutlineCell where TViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved per instance when the field initializes, before the constructor body runs.
        /// </summary>
        protected readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

        /// <summary>
        /// Holds both subscriptions so that one Dispose call releases them together.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        protected readonly TViewModel viewModel;

        protected readonly ICommand command;

        protected readonly PropertyInfo property;

        public PropertyCommandBindingLite(
            TViewModel viewModel,
            ICommand command,
            Expression<Func<TViewModel, bool>> enabledPathExpression,
            string accessiblityLabel,
            string controlText                   = null,
            Func<string, string> controlTitleFun = null,
            Func<string, string> tooltipFun      = null,
            bool focusable                       = true,
            bool alwaysFocused                   = false,
            bool isDefaultAction                 = false,
            int accessibilityRow                 = -1,
            int accessibilityColumn              = -1
        ) : base(accessiblityLabel, controlText, controlTitleFun, tooltipFun, focusable, alwaysFocused, isDefaultAction, accessibilityRow, accessibilityColumn)
        {
            this.viewModel = viewModel;

            // With a null command or expression the cell is still built, but it gets no command,
            // property, handlers or subscriptions.
            if (command == null)
            {
                return;
            }

            if (enabledPathExpression == null)
            {
                return;
            }

            this.command = command;

            // The lambda body must be a plain member access such as vm => vm.Flag; a body like vm
            // => !vm.Flag makes this cast throw, and a field instead of a property leaves property
            // null.
            this.property = ((MemberExpression) enabledPathExpression.Body).Member as PropertyInfo;

            // A static handler, so it reaches this instance only through the sender.
            this.SelectionChanged += new EventHandler(PropertyCommandBindingLite<TViewModel>.OnSelectionChanged);

            disposables.Add(this.viewModel.WhenPropertyChanged.Where(this.IsTrackedProperty).ObserveOn(this.synchronizer.MainScheduler).Subscribe(this.OnTrackedPropertyChanged));

            // The add and remove handlers use this.command, so it is assigned before this
            // subscription is made; disposing the subscription detaches the handler.
            disposables.Add(Observable.FromEventPattern<EventHandler, EventArgs>(handler => handler.Invoke, this.AddCanExecuteChangedHandler, this.RemoveCanExecuteChangedHandler).ObserveOn(this.synchronizer.MainScheduler).Subscribe(this.OnCanExecuteChanged));
        }

        /// <summary>
        /// Runs the command only when the cell becomes selected while the property is false; if the
        /// property is already true, or the cell was deselected, nothing happens.
        /// </summary>
        private static void OnSelectionChanged(object sender, EventArgs args /* event args */)
        {
            // A sender of any other type is ignored.
            PropertyCommandBindingLite<TViewModel> firstResponderButton = sender as PropertyCommandBindingLite<TViewModel>;

            if (firstResponderButton == null)
            {
                return;
            }

            if ((bool) firstResponderButton.property.GetValue(firstResponderButton.viewModel))
            {
                return;
            }

            if (!firstResponderButton.IsSelected)
            {
                return;
            }

            firstResponderButton.command.Execute(null);
        }

        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                // Disposing the subscriptions detaches the CanExecuteChanged handler from the
                // command.
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private bool IsTrackedProperty(string propertyName)
        {
            // Matches the name by ordinal comparison, so only notifications for exactly this
            // property pass the filter.
            return this.property.Name.Equals(propertyName);
        }

        private void OnTrackedPropertyChanged(string propertyName)
        {
            this.IsSelected = (bool) property.GetValue(viewModel);
        }

        private void AddCanExecuteChangedHandler(EventHandler handler)
        {
            this.command.CanExecuteChanged += handler;
        }

        private void RemoveCanExecuteChangedHandler(EventHandler handler)
        {
            this.command.CanExecuteChanged -= handler;
        }

        private void OnCanExecuteChanged(EventPattern<EventArgs> pattern)
        {
            // CanExecute is queried with null, the same parameter that Execute receives.
            this.IsEnabled = command.CanExecute(null);
        }

        /// <summary>
        /// Only reads and writes TextAlignment.
        /// </summary>
        public NSTextAlignment HeightChanged
        {
            get => this.TextAlignment;
            set => this.TextAlignment = value;
        }
    }
}
