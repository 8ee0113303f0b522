/*
 * Builds a Cocoa panel for editing a trigger threshold. It holds a label whose text follows the
 * view model's IsTwoAvailable, and a transparent button that hosts a range input bound to
 * Threshold1 and Range. A ScrollButtons strip wraps that button, and its left and right buttons
 * run the PreviousThreshold and NextThreshold commands. The constructor creates, places,
 * initialises and binds the controls in a fixed order, then calls Invalidate on the view model.
 * Every binding disposable is collected in one CompositeDisposable, which Dispose releases
 * together with the button's Activated handler.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.Triggers.Properties;
using Velbebex.Helpers.Triggers;
using Velbebex.MVVM.Cocoa;

namespace SerialDecodingViews
{
    public class ThresholdTriggerView : CollapsibleView
    {
        #region Fields

        /// <summary>
        /// Supplies the values, availability flags and commands that every control in this view
        /// reads or runs.
        /// </summary>
        private readonly TriggerThreshold1ViewModel _vm;

        private NSButton _button;
        private RangeInputView<TriggerThreshold1ViewModel> _numberBoxView;
        /// <summary>
        /// Declared as StepperView but assigned a ScrollButtons built around _button, so its arrow
        /// buttons sit beside the threshold input.
        /// </summary>
        private StepperView _labelStackView;
        private ThemedTextField2 _unavailableLabel;

        /// <summary>
        /// Owns the number box and every binding created in AttachBindings, so one Dispose call
        /// tears them all down.
        /// </summary>
        private readonly CompositeDisposable _bindings = new CompositeDisposable();

        #endregion

        #region Constructors

        public ThresholdTriggerView(TriggerThreshold1ViewModel vm)
        {
            _vm = vm;

            // CreateControls must run first, because AddControls, SetInitialViewValues and
            // AttachBindings all use the controls it creates. Invalidate runs last, so any change
            // notification it raises reaches bindings that are already attached.
            CreateControls();
            AddControls();
            SetInitialViewValues();
            AttachBindings();
            _vm.Invalidate();
        }

        #endregion

        #region Private Methods

        private void CreateControls()
        {
            _button = new NSButton {TranslatesAutoresizingMaskIntoConstraints = false, Transparent = true};

            AddSubview(_button);

            _unavailableLabel = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                Font = AppFonts.SystemFont
            };

            // Reads its value through Threshold1 and its bounds through Range on the same view
            // model this view holds.
            _numberBoxView = new RangeInputView<TriggerThreshold1ViewModel>(_vm, vm => vm.Threshold1, vm => vm.Range, 3, null)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsBordered = false,
                TextAlignment = NSTextAlignment.Center,
                IsPopupEnabled = false,
                IsEnabled = true,
                IsBezeled = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFont
            };

            // Added to _bindings so the number box is disposed along with the bindings rather than
            // separately.
            _bindings.Add(_numberBoxView);

            _button.AddSubview(_numberBoxView);

            // Keeps the number box inside the button: top and bottom may not pass the button's
            // edges, the left edge sits at least 2 points in, and two further attributes are held
            // equal between the pair.
            _button.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(_numberBoxView,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.GreaterThanOrEqual,
                    _button,
                    NSLayoutAttribute.Top,
                    1,
                    0),
                NSLayoutConstraint.Create(_numberBoxView,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.GreaterThanOrEqual,
                    _button,
                    NSLayoutAttribute.Left,
                    1,
                    2),
                NSLayoutConstraint.Create(_numberBoxView,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual,
                    _button,
                    NSLayoutAttribute.Right,
                    1,
                    ConstantTable.a(76)),
                NSLayoutConstraint.Create(_numberBoxView,
                    NSLayoutAttribute.Bottom,
                    NSLayoutRelation.LessThanOrEqual,
                    _button,
                    NSLayoutAttribute.Bottom,
                    1,
                    0),
                NSLayoutConstraint.Create(_numberBoxView,
                    (NSLayoutAttribute)ConstantTable.a(13),
                    NSLayoutRelation.Equal,
                    _button,
                    (NSLayoutAttribute)ConstantTable.a(13),
                    1,
                    0),
                NSLayoutConstraint.Create(_numberBoxView,
                    (NSLayoutAttribute)ConstantTable.a(14),
                    NSLayoutRelation.Equal,
                    _button,
                    (NSLayoutAttribute)ConstantTable.a(14),
                    1,
                    0)
            });

            // Wraps _button so the threshold input appears between the strip's left and right
            // buttons.
            _labelStackView = new ScrollButtons(_button, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = ConstantTable.a(20)
            };

            // Gives both arrow buttons the same square bezel.
            _labelStackView.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _labelStackView.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
        }

        private void AddControls()
        {
            AddSubview(_unavailableLabel);

            AddSubview(_labelStackView);

            // Pins this view's bottom to its own top. It is assigned to the inherited property but
            // is not added to the constraints below.
            CollapsedConstraint = NSLayoutConstraint.Create(this,
                NSLayoutAttribute.Bottom,
                NSLayoutRelation.Equal,
                this,
                NSLayoutAttribute.Top,
                1,
                0);

            // Ties the strip's bottom to this view's bottom. It is added in the array below, so
            // the view starts in its expanded layout.
            ExpandedConstraint = NSLayoutConstraint.Create(_labelStackView,
                NSLayoutAttribute.Bottom,
                NSLayoutRelation.Equal,
                this,
                NSLayoutAttribute.Bottom,
                1,
                0);

            // Puts the label at the top-left, with its right edge no further than the view's. The
            // strip sits 5 points below the label, spans the full width, and has a fixed height.
            AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(_unavailableLabel,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Top,
                    1,
                    0),
                NSLayoutConstraint.Create(_unavailableLabel,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Left,
                    1,
                    0),
                NSLayoutConstraint.Create(_unavailableLabel,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual,
                    this,
                    NSLayoutAttribute.Right,
                    1,
                    0),
                NSLayoutConstraint.Create(_labelStackView,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    _unavailableLabel,
                    NSLayoutAttribute.Bottom,
                    1,
                    5),
                NSLayoutConstraint.Create(_labelStackView,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Left,
                    1,
                    0),
                NSLayoutConstraint.Create(_labelStackView,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Right,
                    1,
                    0),
                NSLayoutConstraint.Create(_labelStackView,
                    NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    1,
                    ConstantTable.a(5)),
                ExpandedConstraint
            });
        }

        private void SetInitialViewValues()
        {
            // Re-evaluates the label text whenever IsTwoAvailable changes. The lambda receives one
            // value per listed expression.
            _unavailableLabel.Localize(() => _unavailableLabel.StringValue, _vm,
                new Expression<Func<object>>[] { () => _vm.IsTwoAvailable },
                arg =>
                {
                    // With exactly one watched expression, any other count falls back to the
                    // "CommonTerms.Empty" key instead of indexing arg[0].
                    if (arg.Length != 1) return "CommonTerms.Empty";

                    return TriggerLocalisations.ThresholdLabelConverter(arg[0]);
                });
        }

        private void AttachBindings()
        {
            // Shows Threshold1 in the box as an engineering-formatted number. The returned
            // disposable is kept so the update stops on dispose.
            _bindings.Add(_numberBoxView.Localize(() => _numberBoxView.Text, _vm,
                new Expression<Func<object>>[] { () => _vm.Threshold1 },
                ValueConverters.FormatEngineeringNumber));

            // A plain event subscription is not tracked by _bindings, so Dispose removes it
            // explicitly.
            _button.Activated += OnButtonClicked;

            // The right arrow advances to the next threshold and the left arrow goes back one.
            _bindings.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_labelStackView.RightButton, _vm.NextThreshold));

            _bindings.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_labelStackView.LeftButton, _vm.PreviousThreshold));

            // Both the arrow strip and the number box are enabled only while IsAvailable is true.
            _bindings.Add(_labelStackView.AttachPropertyUp(() => _labelStackView.IsEnabled, _vm,
                () => _vm.IsAvailable));

            _bindings.Add(_numberBoxView.AttachPropertyUp(() => _numberBoxView.IsEnabled, _vm,
                () => _vm.IsAvailable));
        }

        #endregion

        #region Private Eventhandlers

        private void OnButtonClicked(object sender, System.EventArgs e)
        {
            // When IsAvailable is false, a click does nothing, matching the disabled controls.
            if (_vm.IsAvailable) _numberBoxView.Refresh();
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// When disposing is true, the click handler is unhooked and all bindings, including the
        /// number box, are released before the base class runs. When it is false, only the base
        /// Dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _button.Activated -= OnButtonClicked;
                _bindings.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
