/*
 * Shows a trigger mode picker, with a localized caption above a grid of selectable modes that is
 * bound to the view model's current mode and its collection of available modes. The constructor
 * builds the controls, sets up localization and subscribes to the mode collection, then calls
 * Invalidate on the view model. Each time the mode collection changes, the grid's right-edge
 * constraint is rebuilt. Disposal unhooks the collection handler and releases the grid and the
 * localization handle together.
 */
#region Using Directives

using System.Collections.Specialized;
using System.Reactive.Disposables;

using AppKit;

using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Triggers.Properties;

#endregion

namespace SerialDecodingViews
{
    public class TriggerModeView : ThemedView
    {
        #region Private Data Members

        private TriggerModeViewModel viewModel;
        private ThemedTextField2 _label;
        private CollectionGridView<TriggerModeViewModel> _modeGrid;
        /// <summary>
        /// Stays null until the first InvalidateConstraints call, and is replaced on every later
        /// call.
        /// </summary>
        private NSLayoutConstraint _rightConstraint;
        /// <summary>
        /// Gathers the grid and the caption's localization handle so that Dispose can release both
        /// at once.
        /// </summary>
        private CompositeDisposable _disposables = new CompositeDisposable();

        #endregion

        #region Constructor

        public TriggerModeView(TriggerModeViewModel vm)
        {
            viewModel = vm;

            // Controls must exist first, because InitialiseLocalisation uses _label.
            InitialiseControls();
            InitialiseLocalisation();
            InitialiseSubscriptions();
            viewModel.Invalidate();
        }

        #endregion

        #region Initialise Methods

        private void InitialiseControls()
        {
            _label = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium
            };

            AddSubview(_label);

            // Binds the grid through selectors to CurrentMode and AvailableModeCollection. Each
            // mode's text key is "Toolbars.TriggerMode." followed by the mode's string form.
            _modeGrid = new CollectionGridView<TriggerModeViewModel>(
                            viewModel,
                            vm => vm.CurrentMode,
                            vm => vm.AvailableModeCollection,
                            x => $"Toolbars.TriggerMode.{x}",
                            null,
                            default(BindingMode),
                            true,
                            3,
                            null,
                            -1,
                            -1);

            AddSubview(_modeGrid);
            _disposables.Add(_modeGrid);

            // The caption spans the full width at the top, and the grid starts 5 points below it
            // and reaches the bottom of this view.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_modeGrid, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_modeGrid, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_modeGrid, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_modeGrid, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
            });

            // Adds the first right-edge constraint once the grid is in the view hierarchy.
            InvalidateConstraints();
        }

        private void InitialiseLocalisation()
        {
            _disposables.Add(_label.Localize("Triggers.TriggerMode"));
        }

        private void InitialiseSubscriptions()
        {
            viewModel.AvailableModeCollection.CollectionChanged += CollectionOfModes_OnCollectionChanged;
        }

        #endregion

        #region Event Handler Methods

        private void CollectionOfModes_OnCollectionChanged(object _, NotifyCollectionChangedEventArgs __) =>
        InvalidateConstraints();

        #endregion

        #region Overridden Protected Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes before disposing, so the view model's collection no longer calls
                // back into this view.
                viewModel.AvailableModeCollection.CollectionChanged -= CollectionOfModes_OnCollectionChanged;
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        private void InvalidateConstraints()
        {
            // Removing the previous constraint keeps repeated collection changes from piling up
            // competing right-edge constraints.
            if (_rightConstraint != null)
            {
                RemoveConstraint(_rightConstraint);
            }

            // With 2 modes the relation is Equal, so the grid is held to this view's right edge.
            // With 3 or more it is LessThanOrEqual, so the grid may end short of that edge.
            var relation = viewModel.AvailableModeCollection.Count < 3
                ? NSLayoutRelation.Equal
                : NSLayoutRelation.LessThanOrEqual;

            _rightConstraint = NSLayoutConstraint.Create(_modeGrid, NSLayoutAttribute.Right, relation, this, NSLayoutAttribute.Right, 1, 0);
            AddConstraint(_rightConstraint);
        }

        #endregion
    }
}
