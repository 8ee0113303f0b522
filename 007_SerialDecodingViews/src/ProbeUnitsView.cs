/*
 * Builds a probe's units panel: a localized label over a four-column table listing the view
 * model's UnitTypes, then a second label and a bordered text box for the unit string. Typed text
 * reaches the view model through a handler that truncates it to four characters. The box's border
 * follows IsUnitValid. Setup order, one CompositeDisposable for teardown and the final Invalidate
 * call follow the same pattern as ProbeDetailsView.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details;

namespace SerialDecodingViews
{
    public class ProbeUnitsView : ResizableView
    {
        readonly ProbeDetailsUnitsViewModel _viewModel;
        readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        ThemedTextField2 _unitSourceLabel;
        DataTableView<UnitSourceItemViewModel> _unitSourceTableView;
        ThemedTextField2 _unitLabel;
        ThemedTextField2 _unitTextField;
        ThemedView _unitContainer;

        readonly CompositeDisposable _disposable;

        [IoCConstructor]
        public ProbeUnitsView (ProbeDetailsUnitsViewModel vm)
        {
            _viewModel = vm;
            _disposable = new CompositeDisposable();

            CreateSubviews();
            CreateBindings();

            _viewModel.Invalidate();
        }

        void CreateSubviews()
        {
            _unitSourceLabel = ControlFactory.MakeLabel(_disposable, this, false);

            // Rows come from _viewModel.UnitTypes. Column autoresizing is off, so the fixed
            // ColumnWidth holds. TranslatesAutoresizingMaskIntoConstraints is false, so the
            // constraints below place the table.
            _unitSourceTableView = new DataTableView<UnitSourceItemViewModel>(_viewModel.UnitTypes, null, false)
            {
                ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None,
                RowHeight = (nfloat)ConstantTable.c(92),
                ColumnWidth = (nfloat)ConstantTable.c(96),
                TranslatesAutoresizingMaskIntoConstraints = false,
                TargetColumnCount = 4,
                IntercellSpacing = ButtonDimensions.LargeIconSize,
            };

            AddSubview(_unitSourceTableView);
            // Created directly rather than through ControlFactory, so it is added to the composite
            // here to be released with the other controls.
            _disposable.Add(_unitSourceTableView);

            _unitLabel = ControlFactory.MakeLabel(_disposable, this, false);
            _unitContainer = ControlFactory.MakeContainer(_disposable, this);
            _unitTextField = ControlFactory.MakeDefaultTextBox(_disposable, _unitContainer);

            CreateConstraints();
        }

        /// <summary>
        /// Vertical stack: source label, table 1 point below it, unit label 9 below the table, unit
        /// container 7 below that label. Pinning the container's bottom to this view's bottom
        /// closes the chain, so the stacked heights set how tall this view is inside the details
        /// view.
        /// </summary>
        void CreateConstraints()
        {
            NSLayoutConstraint[] constraints = new[]
            {
                NSLayoutConstraint.Create(_unitSourceLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 10),
                NSLayoutConstraint.Create(_unitSourceLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 9),
                NSLayoutConstraint.Create(_unitSourceLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, (nfloat)ConstantTable.c(30)),
                NSLayoutConstraint.Create(_unitSourceTableView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _unitSourceLabel, NSLayoutAttribute.Bottom, 1.0f, 1),
                NSLayoutConstraint.Create(_unitSourceTableView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 7),
                NSLayoutConstraint.Create(_unitSourceTableView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 9),
                NSLayoutConstraint.Create(_unitLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _unitSourceTableView, NSLayoutAttribute.Bottom, 1.0f, 9),
                NSLayoutConstraint.Create(_unitLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 8),
                NSLayoutConstraint.Create(_unitLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, (nfloat)ConstantTable.c(30)),
                NSLayoutConstraint.Create(_unitContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _unitLabel, NSLayoutAttribute.Bottom, 1.0f, 7),
                NSLayoutConstraint.Create(_unitContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 9),
                NSLayoutConstraint.Create(_unitContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, (nfloat)ConstantTable.c(30)),
                NSLayoutConstraint.Create(_unitContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, ConstantTable.a(5)),
                NSLayoutConstraint.Create(_unitContainer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0),
            };

            this.AddConstraints(constraints);
        }

        void CreateBindings()
        {
            ControlFactory.LocalizeTextField(_unitSourceLabel, "CommonTerms.Units", _disposable);

            // UpdateUnitTextFieldTextAction is passed to the binding as its update callback. That
            // handler is what writes typed text into Unit.
            ControlFactory.BindTextBoxOneWay(_viewModel, _unitTextField, () => _viewModel.Unit, UpdateUnitTextFieldTextAction, _disposable);

            ControlFactory.LocalizeTextField(_unitLabel, "CommonTerms.Units", _disposable);

            ControlFactory.BindBorderValidity(_viewModel, _unitContainer, () => _viewModel.IsUnitValid, _disposable);
        }

        /// <summary>
        /// Expects the sender to be an NSNotification whose Object is the edited text field. Text
        /// longer than four characters is cut to its first four. The field is rewritten before the
        /// value goes to the view model, so both hold the same string: typing "volts" leaves "volt"
        /// in the field and in Unit.
        /// </summary>
        void UpdateUnitTextFieldTextAction(object sender, EventArgs e)
        {
            var textField = (sender as NSNotification).Object as NSTextField;
            if (textField != null)
            {
                if (textField.StringValue.Length > 4)
                    textField.StringValue = textField.StringValue.Substring(0, 4);

                _viewModel.Unit = textField.StringValue;
            }
            else
            {
                // A notification whose object is not a text field is rejected with an exception
                // rather than ignored.
                throw new System.ArgumentException("Sender.Object is not a NSTextField.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the table, labels, container and bindings before the base view's own
            // teardown.
            if (disposing) _disposable.Dispose();
            base.Dispose(disposing);
        }
    }
}
