/*
 * Shows a localized thumbnail-size heading above a grid of choices bound to a
 * ThumbnailSizeViewModel. The grid reads both the current size and the list of available sizes
 * from that view model. The constructor builds and lays out both subviews first and calls
 * Invalidate on the view model last. The label, its localization handle and the grid all go into
 * one CompositeDisposable, which Dispose releases.
 */
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.WaveformNavigator;

namespace SerialDecodingViews
{
    public class ThumbnailSizeView : ThemedView
    {
        /// <summary>
        /// The view model passed to the grid; it is set once in the constructor.
        /// </summary>
        private readonly ThumbnailSizeViewModel _activityView;
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        public ThumbnailSizeView(ThumbnailSizeViewModel activityView) : base()
        {
            _activityView = activityView;
            CreateView();
            _activityView.Invalidate();
        }

        private void CreateView()
        {
            var label = new ThemedTextField2
            {
                Bordered = false,
                Enabled = true,
                DrawsBackground = false,
                Bezeled = false,
                Editable = false,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium
            };

            // The label view itself goes into the bag as well as its localization handle, so
            // Dispose releases both.
            _disposable.Add(label);

            _disposable.Add(label.Localize("CommonTerms.ThumbnailSize"));

            // The grid takes two selectors: one for the selected size and one for the choices it
            // lists.
            var dropDown = new CollectionGridView<ThumbnailSizeViewModel>(_activityView,
                vm => vm.CurrentSize,
                vm => vm.AvailableChoices,
                null, null, default(BindingMode), true, 4, null, -1, -1);

            _disposable.Add(dropDown);

            AddSubview(label);

            AddSubview(dropDown);

            // The label spans the full width at the top, and the grid starts 5 points below it and
            // fills down to the bottom. The view's height is therefore the label's height plus 5
            // plus the grid's height.
            AddConstraints(
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(dropDown, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label,
                    NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(dropDown, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(dropDown, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(dropDown, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Bottom, 1, 0));
        }

        //
        // Dispose of all the resources owned by this class.  These resources are:
        //	1.	Subscriptions to bindings.
        //

        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit dispose. A finalizer call, where
            // disposing is false, skips straight to the base class.
            if (disposing)
                _disposable.Dispose();

            base.Dispose(disposing);
        }
    }
}
