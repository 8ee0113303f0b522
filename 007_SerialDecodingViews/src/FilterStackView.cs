namespace SerialDecodingViews
{
    using System;
    using System.Collections.Specialized;
    using AppKit;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.ViewLocation;
    using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
    /// <summary>
    /// Implements the <see cref="NSStackView" />
    /// </summary>
    /// <seealso cref="NSStackView" />
    internal sealed class FilterStackView : NSStackView
    {
        /// <summary>
        /// The view model
        /// </summary>
        private readonly SerialDecodingTableFilterViewModel viewModel;
        /// <summary>
        /// The visible constraints
        /// </summary>
        private NSLayoutConstraint visibleConstraints;
        /// <summary>
        /// The hidden constraints
        /// </summary>
        private NSLayoutConstraint hiddenConstraints;
        /// <summary>
        /// The height constraint
        /// </summary>
        private readonly int heightConstraint = ConstantTable.Get(5) + ConstantTable.Get(1) * (int)SpacingMetrics.LeadingInset;
        /// <summary>
        /// The NSViews
        /// </summary>
        private readonly global::System.Collections.Generic.Dictionary<global::Velbebex.MVVM.Base.ViewModelBase, NSView> views = new global::System.Collections.Generic.Dictionary<global::Velbebex.MVVM.Base.ViewModelBase, NSView>();
        /// <summary>
        /// The view locator
        /// </summary>
        private readonly IViewLocator locator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// The disposable composite
        /// </summary>
        private readonly global::System.Reactive.Disposables.CompositeDisposable subscriptions = new global::System.Reactive.Disposables.CompositeDisposable();
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="FilterStackView" />
        /// class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public FilterStackView(SerialDecodingTableFilterViewModel viewModel)
        {
            this.viewModel = viewModel;
            // The constraints must exist before the handler is attached, because the handler
            // removes and adds them on the first change.
            this.SetUpConstraints();
            // Subscribe to collection changed in order to add and remove views on VM updates.
            ((INotifyCollectionChanged)this.viewModel.Items).CollectionChanged += this.SerialDecodingTableFilterErrorsViewModelItems_CollectionChanged;
            // Dispose view model subscription on dispose.
            this.subscriptions.Add(global::System.Reactive.Disposables.Disposable.Create(() => ((INotifyCollectionChanged)this.viewModel.Items).CollectionChanged -= this.SerialDecodingTableFilterErrorsViewModelItems_CollectionChanged));
        }
        /// <summary>
        /// Sets up the constraints.
        /// </summary>
        private void SetUpConstraints()
        {
            // If the message is hidden.
            this.hiddenConstraints = NSLayoutConstraint.Create(
                view1: this,
                attribute1: NSLayoutAttribute.Height,
                relation: NSLayoutRelation.Equal,
                constant: 0,
                multiplier: 1);
            // If the message is visible.
            this.visibleConstraints = NSLayoutConstraint.Create(
                view1: this,
                attribute1: NSLayoutAttribute.Height,
                relation: NSLayoutRelation.GreaterThanOrEqual,
                constant: this.heightConstraint,
                multiplier: 1);
            // If no messages, set it to hidden.
            this.AddConstraint(this.hiddenConstraints);
            // Filter views are added with leading gravity, so they line up left to right along
            // this strip.
            this.Orientation = NSUserInterfaceLayoutOrientation.Horizontal;
        }
        /// <summary>
        /// Handles the CollectionChanged event of the SerialDecodingTableFilterErrorsViewModelItems control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        private void SerialDecodingTableFilterErrorsViewModelItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only one of the two height constraints is installed at a time. The swap runs for
            // every action, including Replace and Move, so the height always follows the current
            // item count.
            if (this.viewModel.Items.Count > 0)
            {
                this.RemoveConstraint(this.hiddenConstraints);
                this.AddConstraint(this.visibleConstraints);
            }
            else
            {
                this.RemoveConstraint(this.visibleConstraints);
                this.AddConstraint(this.hiddenConstraints);
            }

            switch (e.Action)
            {
                // Each new item gets a view from the locator, resolved by the item's runtime type.
                case NotifyCollectionChangedAction.Add:
                    foreach (var newItem in e.NewItems)
                    {
                        // Attempt to find view.
                        var view = this.locator.CreateView(newItem.GetType(), newItem) as NSView;

                        if (newItem != null)
                        {
                            this.AddView(view, NSStackViewGravity.Leading);
                            // Dictionary.Add throws if the same view model is added twice, so each
                            // item may appear only once while it is shown.
                            this.views.Add(newItem as Velbebex.MVVM.Base.ViewModelBase, view);

                            // Make sure that the added views are disposed when signaled. Failing to do so will result in memory leaks.
                            this.subscriptions.Add(view);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    // Reset events carry no OldItems, so every cached view model is removed
                    // instead. The keys are copied into a list first because the loop removes
                    // entries from the dictionary it would otherwise be enumerating.
                    foreach (var oldItem in e.OldItems ?? new global::System.Collections.Generic.List<global::Velbebex.MVVM.Base.ViewModelBase>(this.views.Keys))
                    {
                        if (!(oldItem is Velbebex.MVVM.Base.ViewModelBase viewModelBase) || !this.views.TryGetValue(viewModelBase, out var cachedView))
                        {
                            // This leaves the loop at the first item that is not a cached view
                            // model, so any items after it in the batch keep their views.
                            break;
                        }

                        // Removed views should be immediately removed.
                        this.RemoveView(cachedView);
                        this.views.Remove(viewModelBase);
                        // CompositeDisposable.Remove also disposes the view it removes, so this
                        // runs only after the view is detached and uncached.
                        this.subscriptions.Remove(cachedView);
                    }

                    break;
                // Replace and Move only update the height constraint above; existing views and
                // their order stay unchanged.
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }
        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="FilterStackView" />
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true" /> to release both managed and
        /// unmanaged resources; <see langword="false" /> to release only unmanaged
        /// resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Disposing the composite unhooks the CollectionChanged handler and disposes every
            // view still tracked. After that, later collection changes no longer reach this view.
            if (disposing)
            {
                // Dispose of object on collection.
                this.subscriptions.Dispose();
            }

            // The base view is released last, after the views and the subscription that refer to
            // this instance have been cleaned up.
            base.Dispose(disposing);
        }
    }
}
