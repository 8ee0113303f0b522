/*
 * Builds a collapsible panel for editing a trigger hysteresis value: a caption label sits on top,
 * and below it a stepper row whose transparent button hosts a range input. The constructor must
 * create the views before wiring bindings, because every binding dereferences those fields. Each
 * binding subscription and the input view are collected in one CompositeDisposable, which is torn
 * down in Dispose. The enabled state of the label, input and stepper follows the view model's
 * IsAvailable, and a click on the host button refreshes the input only while that flag is true.
 */
using System;
using System.Linq.Expressions;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.Triggers.Properties;

namespace SerialDecodingViews
{
    /// <summary>
    ///     A view showing the trigger hysteresis
    /// </summary>
    public class TriggerHysteresisEditor : CollapsibleView
    {
        #region Private Fields and Constants

        /// <summary>
        /// Owns the range input and every binding subscription, so one Dispose call releases them
        /// together.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable _propertyDisposables
            = new System.Reactive.Disposables.CompositeDisposable();

        /// <summary>
        /// Source for the value, range, step commands and availability that drive every child view.
        /// </summary>
        private readonly TriggerHysteresisViewModel _viewModel;

        /// <summary>
        /// Transparent host button that holds the range input, so clicking the displayed value
        /// raises Activated.
        /// </summary>
        private NSButton _activationButton;

        private ThemedTextField2 _hysteresisLabel;

        private StepperView _stepper;

        private RangeInputView<TriggerHysteresisViewModel> _hysteresisInput;
        #endregion

        #region Constructors

        /// <param name="viewModel"></param>
        public TriggerHysteresisEditor(TriggerHysteresisViewModel viewModel)
        {
            // Stored before the helpers run, since both read it to build the input and its
            // bindings.
            _viewModel                     = viewModel;
            
            CreateViewsAndLayout();
            SetupBindings();
            // Called last, once every binding is attached.
            _viewModel.Invalidate();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the children and installs the layout; only ExpandedConstraint is installed, so
        /// the panel starts at full height.
        /// </summary>
        private void CreateViewsAndLayout()
        {
            _activationButton = new NSButton();
            _activationButton.TranslatesAutoresizingMaskIntoConstraints = false;
            // Transparent keeps the button's own drawing hidden while it still receives clicks,
            // leaving only the hosted input visible.
            _activationButton.Transparent                               = true;
            
            AddSubview(_activationButton);

            _hysteresisLabel = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                Font = AppFonts.SystemFontMedium
            };

            // Created disabled; the IsAvailable binding added in SetupBindings sets its real
            // enabled state.
            _hysteresisInput = new RangeInputView<TriggerHysteresisViewModel>(_viewModel,
                                                                              _vm => _vm.Hysteresis,
                                                                              _vm => _vm.Range,
                                                                              3,
                                                                              null)
                     {
                         TranslatesAutoresizingMaskIntoConstraints = false,
                         IsBordered                                = false,
                         TextAlignment                             = NSTextAlignment.Center,
                         IsPopupEnabled                            = true,
                         IsEnabled                                 = false,
                         IsBezeled                                 = false,
                         HasBackground                             = false,
                         TextFont                                  = AppFonts.SystemFontMedium
                     };

            // The input is itself disposable and depends on the view model, so it is released with
            // the bindings.
            _propertyDisposables.Add(_hysteresisInput);

            _activationButton.AddSubview(_hysteresisInput);

            // Keeps the input centred in the host button, at least 2 points in from each side and
            // never past its top or bottom.
            _activationButton.AddConstraints(new[]
                                             {
                                                 NSLayoutConstraint.Create(_hysteresisInput, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, _activationButton, NSLayoutAttribute.Top, 1, 0),
                                                 NSLayoutConstraint.Create(_hysteresisInput, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, _activationButton, NSLayoutAttribute.Left, 1, 2),
                                                 NSLayoutConstraint.Create(_hysteresisInput, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, _activationButton, NSLayoutAttribute.Right, 1, -2),
                                                 NSLayoutConstraint.Create(_hysteresisInput, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, _activationButton, NSLayoutAttribute.Bottom, 1, 0),
                                                 NSLayoutConstraint.Create(_hysteresisInput, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, _activationButton, NSLayoutAttribute.CenterX, 1, 0),
                                                 NSLayoutConstraint.Create(_hysteresisInput, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _activationButton, NSLayoutAttribute.CenterY, 1, 0)
                                             });

            // ScrollButtons is used through its StepperView base type; it receives the host button
            // in its constructor.
            _stepper = new ScrollButtons(_activationButton, true)
                       {
                           TranslatesAutoresizingMaskIntoConstraints = false,
                           ButtonWidth                                 = 16
                       };
            
            // Square bezels are set on both arrow buttons so they draw the same way.
            _stepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _stepper.LeftButton.BezelStyle                = NSBezelStyle.RegularSquare;

            AddSubview(_hysteresisLabel);
            AddSubview(_stepper);
            
            /*
             * Constraint layout begins here.
             */
            
            CollapsedConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0);

            // Setup constraint.
            ExpandedConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _stepper, NSLayoutAttribute.Bottom, 1, 0);

            // Label pinned top-left, stepper 5 points below it, spanning the full width at a fixed
            // height of 22.
            var constraints = new[]
                              {
                                  NSLayoutConstraint.Create(_hysteresisLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                                  NSLayoutConstraint.Create(_hysteresisLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                                  NSLayoutConstraint.Create(_hysteresisLabel, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),
                                  NSLayoutConstraint.Create(_stepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _hysteresisLabel, NSLayoutAttribute.Bottom, 1, 5),
                                  NSLayoutConstraint.Create(_stepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                                  NSLayoutConstraint.Create(_stepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                                  NSLayoutConstraint.Create(_stepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                                  ExpandedConstraint
                              };

            AddConstraints(constraints);
        }

        /// <summary>
        /// Every subscription is added to _propertyDisposables, so none outlives the editor.
        /// </summary>
        private void SetupBindings()
        {
            _propertyDisposables.Add(_hysteresisLabel.Localize("Triggers.Hysteresis"));
            // Text on the input comes from Hysteresis, formatted by FormatEngineeringNumber rather
            // than shown raw.
            _propertyDisposables.Add(_hysteresisInput.Localize(() => _hysteresisInput.Text,
                                                               _viewModel,
                                                               new Expression<Func<object>>[] { () => _viewModel.Hysteresis },
                                                               ValueConverters.FormatEngineeringNumber));

            // A plain event handler, not a disposable, so Dispose removes it by hand.
            _activationButton.Activated += Button_Action;

            // The right arrow runs NextHysteresis and the left arrow runs PreviousHysteresis.
            _propertyDisposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_stepper.RightButton, _viewModel.NextHysteresis));
            _propertyDisposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_stepper.LeftButton, _viewModel.PreviousHysteresis));
            
            // All three children share IsAvailable as their enabled source, so they switch on and
            // off together.
            _propertyDisposables.Add(_stepper.AttachPropertyUp(() => _stepper.IsEnabled, _viewModel, () => _viewModel.IsAvailable));
            _propertyDisposables.Add(_hysteresisInput.AttachPropertyUp(() => _hysteresisInput.IsEnabled, _viewModel, () => _viewModel.IsAvailable));
            _propertyDisposables.Add(_hysteresisLabel.AttachPropertyUp(() => _hysteresisLabel.Enabled, _viewModel, () => _viewModel.IsAvailable));
        }

        /// <summary>
        /// Managed cleanup runs only when disposing is true; base cleanup runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detached before the disposables are released, so a late click cannot call
                // Refresh on an input that has already been disposed.
                _activationButton.Activated -= Button_Action;

                _propertyDisposables.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles a click on the host button by refreshing the range input.
        /// </summary>
        private void Button_Action(object sender, EventArgs e)
        {
            // While the view model reports it is unavailable, the click is ignored and the input
            // is left unchanged.
            if( !_viewModel.IsAvailable)
            {
                return;
            }
            
            _hysteresisInput.Refresh();
        }

        #endregion
    }
}
