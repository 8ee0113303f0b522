/*
 * Shows one selectable unit-source entry as a button whose title comes from the view model's Name
 * and whose Bordered flag marks it as checked. The constructor builds the button, then subscribes
 * to the view model, then calls Invalidate. Changes to IsSelected reach ChangeState, and clicks
 * run the view model's Select command. All subscriptions share one CompositeDisposable, which
 * Dispose releases.
 */
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details;
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.ViewModels.Base;

namespace SerialDecodingViews
{
    public class UnitSourceItemView : NSView
    {
        /// <summary>
        /// Collects the command binding, the IsSelected subscription and whatever ControlFactory
        /// registers for the button, so they are released together.
        /// </summary>
        private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
        private readonly UnitSourceItemViewModel viewModel;
        private ThemedButton3 radio;
        private bool isDisposed;

        public bool IsChecked
        {
            // Checked state is stored only as the button's Bordered flag, the same flag
            // ChangeState sets.
            get => radio.Bordered;
            set => radio.Bordered = value;
        }

        public UnitSourceItemView(UnitSourceItemViewModel viewModel)
        {
            this.viewModel = viewModel;

            Initialize();
            BindViewModel();
            // Runs after BindViewModel, so any notifications it raises are already being observed.
            viewModel.Invalidate();
        }

        private void Initialize()
        {
            radio = ControlFactory.MakeTextCroppingButton(compositeDisposable, this);
            radio.Title = viewModel.Name;

            // Both constraints use a multiplier of 1 and a constant of 0, so this view's own width
            // and height follow the button's.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, radio, NSLayoutAttribute.Width, 1, 0),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, radio, NSLayoutAttribute.Height, 1, 0)
            });

            ViewLayoutHelpers.PinToEdges(radio, this);

            // Autoresizing-mask constraints are turned off so they don't conflict with the edge
            // pins.
            radio.TranslatesAutoresizingMaskIntoConstraints = false;
        }

        private void BindViewModel()
        {
            IDisposable selectionSubscription =
                viewModel.AttachMethodUp<UnitSourceItemViewModel, bool>(() => viewModel.IsSelected, ChangeState);
            compositeDisposable.Add(CommandBindingExtensions.BindCommand<ThemedButton3>(radio, viewModel.Select));
            compositeDisposable.Add(selectionSubscription);
        }

        void ChangeState(bool isChecked)
        {
            radio.Bordered = isChecked;
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls release the subscriptions only once, while
            // base.Dispose still runs on every call.
            if (!isDisposed)
            {
                isDisposed = true;

                if (disposing)
                {
                    compositeDisposable.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
