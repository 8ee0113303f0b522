/*
 * Hosts a set of authentication pages, one per entry of the view model's AuthControlItemSource,
 * inside a themed item view that fills this view, with a centred animated spinner added beneath
 * it. The constructor builds and constrains both subviews, activates the page at SelectedIndex,
 * then subscribes to SelectedIndex, AuthControlVisible and WaitingOnResult so later changes switch
 * the page or toggle which subview is hidden. Every created view, binding and subscription goes
 * into one CompositeDisposable that Dispose releases together.
 */
using AppKit;
using Foundation;
using Velbebex.Interop.MacOSX;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.WaveformLibrary;

namespace SerialDecodingViews
{
    public class AuthenticationView : NSView
    {
        readonly AuthenticationControlViewModel viewModel;
        /// <summary>
        /// Collects the subviews, localization binding and property subscriptions created here so
        /// that Dispose(true) releases them in one call.
        /// </summary>
        readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();
        /// <summary>
        /// Resolved from the default IoC container during field initialisation, so the locator and
        /// synchronizer exist before the constructor body builds any page.
        /// </summary>
        readonly Velbebex.MVVM.ViewLocation.IViewLocator viewLocator = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>();
        readonly ISynchronizer synchronizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<ISynchronizer>();
        ThemedItemView itemView;
        StreamImageView spinner;
        public AuthenticationView(AuthenticationControlViewModel viewModel) {
            this.viewModel = viewModel;
            this.IMetExVisualInitialising();
            this.IMetExVisualLoadComponents();
            // The pages must already have been added by the loading step for this index to refer
            // to one of them.
            this.itemView.ActivateItemAt(this.viewModel.SelectedIndex);
            this.IMetExVisualUpdatedEventSubscribing();
        }
        void IMetExVisualInitialising() {
            TranslatesAutoresizingMaskIntoConstraints = false;
        }
        void IMetExVisualLoadComponents() {
            this.IMetExVisualAddComponents();
            this.IMetExVisualComponentsConstraints();
        }
        void IMetExVisualAddComponents() {
            spinner = new StreamImageView {
                Animates = true,
                CanDrawSubviewsIntoLayer = true,
                ImageScaling = NSImageScale.ProportionallyUpOrDown,
                TranslatesAutoresizingMaskIntoConstraints = false,
            };
            disposables.Add(spinner.Localize("CommonTerms.Spinner"));
            itemView = new ThemedItemView(false, false) {TranslatesAutoresizingMaskIntoConstraints = false};
            disposables.Add(itemView);
            disposables.Add(spinner);
            // Each auth view model yields exactly one page, so the order of AuthControlItemSource
            // fixes which page a given SelectedIndex activates.
            foreach (AuthControlViewModelBase authenticationControlView in this.viewModel.AuthControlItemSource) {
                var sfsViewModelView = this.IMetExRealInitializeAuthVM(authenticationControlView);
                this.itemView.AddItem(sfsViewModelView, ConstantTable.c(28));
            }
            AddSubview(this.spinner);
            // Initial visibility is applied before itemView is added; itemView is added after the
            // spinner, so it sits above it in the subview order.
            this.IMetExDynamicVisualControlHiding(this.viewModel.AuthControlVisible);
            AddSubview(this.itemView);
        }
        void IMetExVisualComponentsConstraints() {
            var visualComponentsConstraints = new[] {
                NSLayoutConstraint.Create(spinner, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1.0f, 0.0f),
                NSLayoutConstraint.Create(spinner, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1.0f, 0.0f),
                NSLayoutConstraint.Create(spinner, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, 50.0f),
                NSLayoutConstraint.Create(itemView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(itemView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(itemView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(itemView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
            };
            AddConstraints(visualComponentsConstraints);
        }
        TabContainerView IMetExRealInitializeAuthVM(Velbebex.ViewModels.WaveformLibrary.AuthControlViewModelBase authInputVm) {
            // A null result, or one that is not an NSView, still yields an empty page, so page
            // indices in itemView stay aligned with AuthControlItemSource.
            var authView = this.viewLocator.CreateView(authInputVm.GetType(), authInputVm) as NSView;
            var authPageItem = new TabContainerView(string.Empty, string.Empty, null, false);
            this.disposables.Add(authPageItem);
            if (authView == null) {
                return authPageItem;
            }
            this.disposables.Add(authView);
            authView.TranslatesAutoresizingMaskIntoConstraints = false;
            // Pins the located view to all four edges of the page so it fills the page.
            authPageItem.View.AddConstraints(new[] {
                NSLayoutConstraint.Create(authView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, authPageItem.View, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(authView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, authPageItem.View, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(authView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, authPageItem.View, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(authView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, authPageItem.View, NSLayoutAttribute.Bottom, 1.0f, 0.0f)
            });
            authPageItem.View.AddSubview(authView);
            return authPageItem;
        }
        void IMetExVisualUpdatedEventSubscribing() {
            // Only the index update is dispatched to the main thread through the synchronizer; the
            // two visibility callbacks set Hidden directly on whatever thread raised them.
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.SelectedIndex, this.ICouUpdateIndex));
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.AuthControlVisible, this.ICouChangedAuthControlVisible));
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.WaitingOnResult, this.ICouChangedWaitingOnResult));
        }
        /// <summary>
        /// Does nothing while AuthControlVisible is false. Otherwise, when sfpVisible is true (a
        /// result is awaited), itemView is hidden and the spinner shown; when it is false, the
        /// reverse.
        /// </summary>
        void IMetExDynamicVisualSpinnerHiding(bool sfpVisible) {
            var sfsReadCount = this.viewModel.AuthControlVisible;
            if (sfsReadCount == false) {
                return;
            }
            this.itemView.Hidden = sfpVisible;
            this.spinner.Hidden = sfpVisible == false;
        }
        /// <summary>
        /// Ignored while WaitingOnResult is true, so the page and spinner state chosen for a
        /// pending result is not overwritten. With sfpVisible false, both itemView and the spinner
        /// are hidden.
        /// </summary>
        void IMetExDynamicVisualControlHiding(bool sfpVisible) {
            var sfsReadCount = this.viewModel.WaitingOnResult;
            if (sfsReadCount) {
                return;
            }
            this.itemView.Hidden = sfpVisible == false;
            this.spinner.Hidden = sfpVisible == false;
        }
        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Releases the spinner, itemView, every page and located view, the localization
                // binding and the three subscriptions before the base view is disposed.
                this.disposables.Dispose();
            }
            base.Dispose(disposing);
        }
        void ICouUpdateIndex(int selectedIndex) {
            this.synchronizer.InvokeOnMainThread(() => this.itemView.ActivateItemAt(selectedIndex));
        }
        void ICouChangedAuthControlVisible(bool visible) {
            this.IMetExDynamicVisualControlHiding(visible);
        }
        void ICouChangedWaitingOnResult(bool waitingOnResult) {
            this.IMetExDynamicVisualSpinnerHiding(waitingOnResult);
        }
    }
}
