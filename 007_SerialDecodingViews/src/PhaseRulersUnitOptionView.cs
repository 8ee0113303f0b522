/*
 * Shows a "Units" label above a bordered, centered text box that edits the unit text of a phase
 * ruler view model. resetView builds the controls and constraints, and then resetViewModel binds
 * them, so the bindings always find the controls in place. Text typed in the box is cut to four
 * characters and written back to CurrentUnit. IsEnabled drives the enabled state and border theme
 * of the controls. Every binding and control registers with _cleanup and ends when the view is
 * disposed.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Rulers.Phase.Custom;

namespace SerialDecodingViews
{
    public class PhaseRulersUnitOptionView : NSView
    {
        private PhaseRulersUnitOptionViewModel _vm;
        private ThemedTextField2 _label;
        private ThemedTextField2 _field;
        private ThemedView _fieldContainer;
        private readonly CompositeDisposable _cleanup = new CompositeDisposable();

        public PhaseRulersUnitOptionView(PhaseRulersUnitOptionViewModel vm)
        {
            _vm = vm;
            resetView();
            resetViewModel();
            _vm.Invalidate();
        }

        /// <summary>
        /// Vertical stack: label at 19 points, a 5-point gap, then a 22-point field container, so
        /// the view's height resolves to 46 points.
        /// </summary>
        private void resetView()
        {
            _label = ControlFactory.MakeLabel(_cleanup, this, false);

			//Unit input field
			_fieldContainer = ControlFactory.MakeContainer(_cleanup, this);
			// The text box lives inside the container, and the container's border theme shows the
			// enabled state.
			_field = ControlFactory.MakeDefaultTextBox(_cleanup, _fieldContainer);
			_field.Alignment = NSTextAlignment.Center;

			//Create constraints
			this.AddConstraints(
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),

                NSLayoutConstraint.Create(_fieldContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_fieldContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_fieldContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_fieldContainer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_fieldContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22)
            );
        }

        private void resetViewModel()
        {
            // The localization handle is kept in _cleanup so it ends with the view.
            _cleanup.Add(_label.Localize("CommonTerms.Units"));
			// One-way from CurrentUnit to the field; user edits come back only through
			// onUnitTextChanged.
			ControlFactory.BindTextBoxOneWay(
				_vm,
				_field,
				() => _vm.CurrentUnit,
				onUnitTextChanged,
				_cleanup
			);
			// Connects IsEnabled to setEnabled. The returned handle is held in _cleanup.
			_cleanup.Add(
				_vm.AttachMethodUp<PhaseRulersUnitOptionViewModel, bool>(
					() => _vm.IsEnabled,
					setEnabled
				)
			);
        }

		void onUnitTextChanged(object sender, EventArgs e)
		{
			// The sender is a notification whose Object should be the edited text field; anything
			// else makes the handler return without changing the view model.
			var textField = (sender as NSNotification).Object as NSTextField;
			if (textField == null)
				return;
			// Caps the text at four characters, for example "volts" becomes "volt", before it
			// reaches CurrentUnit.
			if (textField.StringValue.Length > 4)
				textField.StringValue = textField.StringValue.Substring(0, 4);
			_vm.CurrentUnit = textField.StringValue;
		}

		void setEnabled(bool enabled)
		{
			_label.Enabled = _field.Enabled = enabled;
			// Switches the container border to the disabled theme so the box looks inactive
			// together with the label and field.
			_fieldContainer.BorderTheme = enabled ? ThemeArgs.ControlBackground : ThemeArgs.ControlBackgroundDisabled;
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cleanup.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
