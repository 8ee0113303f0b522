/*
 * Wraps vehicle-detail view models in Cocoa views for editing engine capacity and picking values
 * from auto-complete lists. The two capacity views ask ControlFactory.MakeCommandedRangeField for
 * a stepper control bound to the view model's value, range and previous/next commands. They pin
 * that control to their own edges and dispose its subscriptions together with the view. Each
 * list-box class only forwards its view model to AutoCompleteButton, with fixed flags and
 * ConstantTable.a(95).
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.ViewModels.VehicleDetails.Properties;

namespace SerialDecodingViews
{
    /// <summary>
    /// Litres editor. It holds one stepper control that fills the whole view.
    /// </summary>
    public class CapacityLitresBinding : ResizableView
    {
        private StepperView _edit;
        /// <summary>
        /// Holds the subscriptions that MakeCommandedRangeField registers, so they are released
        /// when the view is disposed.
        /// </summary>
        private readonly CompositeDisposable _disposables;

        public CapacityLitresBinding(VehicleDetailsCapacityLitresViewModel vm)
        {
            // Must exist before the factory call, because the factory receives this collection to
            // add its subscriptions to.
            _disposables = new CompositeDisposable();

            // Expression selectors name the Litres and Range properties. The closure reads the
            // current Litres value. The numeric value is shown through FormatEngineeringNumber.
            // The out value is discarded, and the view itself is passed as the last argument.
            _edit = ControlFactory.MakeCommandedRangeField(
                vm,
                _vm => _vm.Litres,
                _vm => _vm.Range,
                () => vm.Litres,
                ValueConverters.FormatEngineeringNumber,
                vm.PreviousValue,
                vm.NextValue,
                _disposables,
                out _,
                this);

            SetupLayout();
        }

        private void SetupLayout()
        {
            // Four equal constraints, each with multiplier 1 and constant 0, tie every edge of the
            // stepper to the same edge of this view, so the stepper takes its full size.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_edit, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, constant: 0),
                NSLayoutConstraint.Create(_edit, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, constant: 0),
                NSLayoutConstraint.Create(_edit, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, constant: 0),
                NSLayoutConstraint.Create(_edit, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, constant: 0),
            });
        }

        protected override void Dispose(bool disposing)
        {
            // Subscriptions are released only on an explicit Dispose, not when the call comes from
            // finalization.
            if (disposing)
                _disposables.Dispose();

            // The base view is disposed after the subscriptions, so they stop before the view goes
            // away.
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Same construction as the litres editor, but it binds CubicInches and uses
    /// FormatEngineeringNumberPlain.
    /// </summary>
    public class CapacityCubicInchesBinding : ResizableView
    {
        private StepperView _edit;
        private readonly CompositeDisposable _disposables;

        public CapacityCubicInchesBinding(VehicleDetailsCapacityCubicInchesViewModel vm)
        {
            _disposables = new CompositeDisposable();

            _edit = ControlFactory.MakeCommandedRangeField(
                vm,
                _vm => _vm.CubicInches,
                _vm => _vm.Range,
                () => vm.CubicInches,
                ValueConverters.FormatEngineeringNumberPlain,
                vm.PreviousValue,
                vm.NextValue,
                _disposables,
                out _,
                this);

            // The constraints refer to _edit, so layout must follow the factory call that assigns
            // it.
            SetupLayout();
        }

        private void SetupLayout()
        {
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_edit, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, constant: 0),
                NSLayoutConstraint.Create(_edit, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, constant: 0),
                NSLayoutConstraint.Create(_edit, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, constant: 0),
                NSLayoutConstraint.Create(_edit, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, constant: 0),
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _disposables.Dispose();

            base.Dispose(disposing);
        }
    }

    public class CylindersAutoCompleteListBox : AutoCompleteButton
    {
        /// <summary>
        /// Passes false for all three flags. The configuration, recent-vehicle and test-conditions
        /// list boxes pass the same values.
        /// </summary>
        public CylindersAutoCompleteListBox(CylindersAutoCompleteListBoxViewModel vm) : base(vm, false, false, false, ConstantTable.a(95))
        {
        }
    }

    public class ConfigurationAutoCompleteListBox : AutoCompleteButton
    {
        public ConfigurationAutoCompleteListBox(ConfigurationAutoCompleteListBoxViewModel vm) : base(vm, false, false, false, ConstantTable.a(95))
        {
        }
    }

    public class EcuMakeAutoCompleteListBox : AutoCompleteButton
    {
        /// <summary>
        /// Passes true for all three flags, as the makes and models list boxes do.
        /// </summary>
        public EcuMakeAutoCompleteListBox(EcuMakeAutoCompleteListBoxViewModel vm) : base(vm, true, true, true, ConstantTable.a(95))
        {
        }
    }

    public class MakesAutoCompleteListBox : AutoCompleteButton
    {
        public MakesAutoCompleteListBox(MakesAutoCompleteListBoxViewModel vm) : base(vm, true, true, true, ConstantTable.a(95))
        {
        }
    }

    public class ModelsAutoCompleteListBox : AutoCompleteButton
    {
        public ModelsAutoCompleteListBox(ModelsAutoCompleteListBoxViewModel vm) : base(vm, true, true, true, ConstantTable.a(95))
        {
        }
    }

    public class RecentVehicleAutoCompleteListBox : AutoCompleteButton
    {
        public RecentVehicleAutoCompleteListBox(RecentVehicleAutoCompleteListBoxViewModel vm) : base(vm, false, false, false, ConstantTable.a(95))
        {
        }
    }

    public class TestConditionsAutoCompleteListBox : AutoCompleteButton
    {
        public TestConditionsAutoCompleteListBox(TestConditionsAutoCompleteListBoxViewModel vm) : base(vm, false, false, false, ConstantTable.a(95))
        {
        }
    }
}
