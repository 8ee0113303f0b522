/*
 * Shows a localized "condition" caption above a grid for picking the current trigger condition
 * from the view model's available conditions, inside a view that can collapse. The constructor
 * creates and lays out the subviews, attaches the bindings, then calls Invalidate on the view
 * model. The layout gives the base class two alternative bottom constraints, one for the expanded
 * state and one for the collapsed state. The binding handles kept in a CompositeDisposable are
 * released in Dispose.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Triggers.Properties;

namespace SerialDecodingViews
{
    public class TriggerConditionView : CollapsibleView
    {
        private TriggerConditionViewModel _ViewModel;
        private ThemedTextField2 _Label_Condition;
        private CollectionGridView<TriggerConditionViewModel> _PopUpButton_Condition;
        private readonly CompositeDisposable _Bindings = new ();

        public TriggerConditionView(TriggerConditionViewModel viewModel)
        {
            _ViewModel = viewModel;

            SetupSubviews();
            BindElements();
            _ViewModel.Invalidate();
        }

        void SetupSubviews()
        {
            _Label_Condition = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFont
            };

            AddSubview(_Label_Condition);

            // Static selectors read the current condition and the available collection from the
            // view model; each raw value maps to a key such as "Toolbars.Triggering.PwqType.X".
            _PopUpButton_Condition = new CollectionGridView<TriggerConditionViewModel>(
                _ViewModel, static vm => vm.CurrentCondition, static vm => vm.AvailableConditionCollection, rawValue => $"Toolbars.Triggering.PwqType.{rawValue}",
                null, BindingMode.Default, true, 2, null, -1, -1);

            AddSubview(_PopUpButton_Condition);

            // Clears autoresizing-mask translation on every subview, including the grid, so that
            // only the explicit constraints below position them.
            foreach (var subview in Subviews)
                subview.TranslatesAutoresizingMaskIntoConstraints = false;

            AddConstraints();
        }

        void BindElements()
        {
            // Ties the grid's IsActive to the view model's IsAvailable; the handle is held in
            // _Bindings.
            _Bindings.Add(_PopUpButton_Condition.AttachPropertyUp(() => _PopUpButton_Condition.IsActive,
                _ViewModel, () => _ViewModel.IsAvailable));
            _Bindings.Add(_Label_Condition.Localize("Triggers.Condition"));
        }
        
        void AddConstraints()
        {
            // Pins this view's bottom to its own top, which gives zero height. It is only stored
            // in the property and is not added here.
            this.CollapsedConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                this, NSLayoutAttribute.Top, 1, 0);
            
            // Pins the grid's bottom to this view's bottom, so the view is exactly tall enough for
            // its content while expanded.
            this.ExpandedConstraint = NSLayoutConstraint.Create(_PopUpButton_Condition, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0);
            
            // Only the expanded constraint is installed initially; the label hugs the top and both
            // sides, and the grid sits 5 points below it.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_Label_Condition, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_Label_Condition, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_Label_Condition, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_PopUpButton_Condition, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _Label_Condition, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_PopUpButton_Condition, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_PopUpButton_Condition, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                this.ExpandedConstraint
            });
        }

        /// <summary>
        /// Disposes the binding handles only on explicit disposal, then always calls the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _Bindings.Dispose();
            }
            base.Dispose(disposing);
        }
    }
} // End of namespace SerialDecodingViews
