/*
 * Builds an AppKit options panel for a math channel library: a scrolling area holding the channel
 * tables, a vertical scale and offset editor, and a row of Add, Edit and Delete buttons, stacked
 * top to bottom with Auto Layout. The constructor creates every control first, then binds
 * localized texts, commands and the ScaleAndOffsetEnabled flag to the
 * MathChannelCollectionsViewModel, so the binding step depends on the layout step having run.
 * UpdateLoadedState shows or hides the loaded-channel parts and collapses their spacing depending
 * on whether any channels are loaded. Subviews and bindings all go into one CompositeDisposable,
 * which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Linq.Expressions;
using AppKit;
using Foundation;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.OptionsPanel;

namespace SerialDecodingViews
{
    public partial class MathLibraryOptionsPanelView : ThemedTextView
    {
        /// <summary>
        /// Owns the subviews and bindings created here, so one Dispose call in Dispose(bool)
        /// releases them all together.
        /// </summary>
        readonly CompositeDisposable disposables = new CompositeDisposable();
        readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

        /// <summary>
        /// Readonly and assigned first in the constructor, because every build and bind step below
        /// reads MathChannelCollectionsViewModel from it.
        /// </summary>
        readonly MathLibraryOptionsPanelViewModel viewModel;
        ThemedScrollView scrollView;
        DataTableView<MathLibraryChannelViewModel> libraryTable;
        AppKit.NSView bodyView;
        ThemedTextField2 libraryLoadedLabel;
        InfoPopoverButton infoButton;
        DataTableView<MathLibraryChannelViewModel> loadedChannelsTable;
        /// <summary>
        /// Toggled between ConstantTable.a(22) and 0 by UpdateLoadedState.
        /// </summary>
        AppKit.NSLayoutConstraint rightMarginConstraint;
        /// <summary>
        /// Each entry pairs a constraint with the Spacing it should have when channels are loaded;
        /// UpdateLoadedState writes either that Spacing or 0 into it.
        /// </summary>
        List<ConstraintSpacing> columnSpacings;
        ThemedTextField2 scaleLabel;
        StepperView scaleStepper;
        /// <summary>
        /// Assigned through the out parameter of MakeCommandedRangeField rather than by a direct
        /// assignment.
        /// </summary>
        RangeInputView<MathChannelCollectionsViewModel> scaleInput;
        ThemedTextField2 offsetLabel;
        StepperView offsetStepper;
        RangeInputView<MathChannelCollectionsViewModel> offsetInput;
        ThemedButton3 addButton;
        ThemedButton3 editButton;
        ThemedButton3 deleteButton;

        public MathLibraryOptionsPanelView(MathLibraryOptionsPanelViewModel vm)
        {
            viewModel = vm;

            // Must run before BindControls and SetScaleAndOffsetEnabled, which dereference the
            // labels, buttons, steppers and inputs that only the build step assigns.
            this.BuildLayout();
            this.BindControls();
            // Applies the flag's current value once after the binding to it has been registered in
            // BindControls.
            this.SetScaleAndOffsetEnabled(this.viewModel.MathChannelCollectionsViewModel.ScaleAndOffsetEnabled);
            // Both view models are invalidated only after every control exists and every binding
            // is registered.
            this.viewModel.Invalidate();
            this.viewModel.MathChannelCollectionsViewModel.Invalidate();
        }

        static Func<MathLibraryChannelViewModel, AppKit.NSView> CreateViewFactory(IViewLocator viewLocator)
        {
            return vm => viewLocator.CreateView(vm.GetType(), vm) as AppKit.NSView;
        }

        void BuildLayout()
        {
            // Turned off so the autoresizing mask does not add its own constraints on top of the
            // explicit ones below.
            this.TranslatesAutoresizingMaskIntoConstraints = false;

            this.scrollView = this.CreateScrollView();
            var buttonsView = this.CreateButtonsView();
            var labelAndOffsetView = this.CreateScaleAndOffsetView();

            this.ContentView.AddSubview(this.scrollView);
            this.ContentView.AddSubview(labelAndOffsetView);
            this.ContentView.AddSubview(buttonsView);
            // Forms one vertical chain: scroll view at the top, 5 points down to the scale and
            // offset block, 5 more to the buttons, which are pinned to the bottom. All three are
            // indented by CaptionWidth on the left; the scroll view runs to the right edge while
            // the other two stop Column1Offset short, hence the negated constants.
            this.ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Top,       1, 0),
                NSLayoutConstraint.Create(this.scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Left,     1, (int)SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create(this.scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Right,   1, 0),

                NSLayoutConstraint.Create(labelAndOffsetView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.scrollView, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(labelAndOffsetView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Left,  1, (int)SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create(labelAndOffsetView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Right, 1, -(int)SpacingMetrics.Column1Offset),

                NSLayoutConstraint.Create(buttonsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, labelAndOffsetView, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(buttonsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Left,      1, (int)SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create(buttonsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Right,   1, -(int)SpacingMetrics.Column1Offset),
                NSLayoutConstraint.Create(buttonsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(buttonsView, NSLayoutAttribute.Height, NSLayoutRelation.GreaterThanOrEqual, 1, ConstantTable.a(73)),
            });

            // Sets the initial visibility and spacing; the null sender and arguments are ignored
            // by the handler.
            this.UpdateLoadedState(null, null);
        }

        /// <summary>
        /// Its (object, EventArgs) shape lets it serve both as an event handler and as a direct
        /// call. It dereferences loadedChannelsTable, libraryLoadedLabel, rightMarginConstraint and
        /// columnSpacings, so these must be assigned before BuildLayout reaches its call.
        /// </summary>
        void UpdateLoadedState(object sender, EventArgs e)
        {
            var vm = this.viewModel.MathChannelCollectionsViewModel;

            // Yields null when either the collections view model or its LoadedMathChannels is
            // null, so the comparisons below treat null and false alike.
            var anyLoaded = vm?.LoadedMathChannels?.Any();
            this.loadedChannelsTable.Hidden = anyLoaded != true;
            this.libraryLoadedLabel.Hidden = anyLoaded != true;

            // With one or more loaded channels the table and label show, the right margin becomes
            // ConstantTable.a(22) and each column spacing returns to its stored Spacing; with
            // none, or a null list, they hide and every one of these constants drops to 0.
            if (anyLoaded == true)
            {
                this.rightMarginConstraint.Constant = ConstantTable.a(22);
                foreach (var kvp in this.columnSpacings) kvp.Constraint.Constant = kvp.Spacing;
            }
            else
            {
                this.rightMarginConstraint.Constant = 0;
                foreach (var kvp in this.columnSpacings) kvp.Constraint.Constant = 0;
            }
        }

        AppKit.NSView CreateScaleAndOffsetView()
        {
            // Added to disposables so this container is released with the panel.
            var result = new ResizableView() { TranslatesAutoresizingMaskIntoConstraints = false };
            this.disposables.Add(result);

            var collections = this.viewModel.MathChannelCollectionsViewModel;

            this.scaleLabel = ControlFactory.MakeLabel(this.disposables, result, false);

            // Builds the stepper and fills scaleInput through the out parameter; the up and down
            // commands come from the collections view model, and the number is formatted with the
            // text variant of the engineering formatter.
            this.scaleStepper = ControlFactory.MakeCommandedRangeField(collections,
                _vm => collections.Scale, _vm => collections.ScaleRange, () => collections.Scale, ValueConverters.FormatEngineeringNumberText,
                collections.ScaleDownCommand, collections.ScaleUpCommand, this.disposables, out this.scaleInput, result);

            this.offsetLabel = ControlFactory.MakeLabel(this.disposables, result, false);

            // Same construction for offset, with the offset commands and range and the plain
            // engineering formatter.
            this.offsetStepper = ControlFactory.MakeCommandedRangeField(collections,
                _vm => collections.Offset, _vm => _vm.OffsetRange, () => collections.Offset, ValueConverters.FormatEngineeringNumber,
                collections.OffsetDownCommand, collections.OffsetUpCommand, this.disposables, out this.offsetInput, result);

            // Stacks scale label, 5 points, scale stepper, 15 points, offset label, 5 points,
            // offset stepper; the last stepper is pinned to the bottom so this chain sets the
            // container's height. Each stepper is pinned to both side edges and also given a fixed
            // width of ConstantTable.a(80), so that width is the container's width too, with a
            // fixed height of 22.
            result.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.scaleLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, result, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this.scaleLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, result, NSLayoutAttribute.Left,  1, 0),
                NSLayoutConstraint.Create(this.scaleLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, result, NSLayoutAttribute.Right,  1, 0),

                NSLayoutConstraint.Create(this.scaleStepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.scaleLabel, NSLayoutAttribute.Bottom,  1, 5),
                NSLayoutConstraint.Create(this.scaleStepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, result, NSLayoutAttribute.Left,  1, 0),
                NSLayoutConstraint.Create(this.scaleStepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, result, NSLayoutAttribute.Right,  1, 0),
                NSLayoutConstraint.Create(this.scaleStepper, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(80)),
                NSLayoutConstraint.Create(this.scaleStepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

                NSLayoutConstraint.Create(this.offsetLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.scaleStepper, NSLayoutAttribute.Bottom,  1, 15),
                NSLayoutConstraint.Create(this.offsetLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, result, NSLayoutAttribute.Left,  1, 0),
                NSLayoutConstraint.Create(this.offsetLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, result, NSLayoutAttribute.Right,  1, 0),

                NSLayoutConstraint.Create(this.offsetStepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.offsetLabel, NSLayoutAttribute.Bottom,  1, 5),
                NSLayoutConstraint.Create(this.offsetStepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, result, NSLayoutAttribute.Left,  1, 0),
                NSLayoutConstraint.Create(this.offsetStepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, result, NSLayoutAttribute.Right,  1, 0),
                NSLayoutConstraint.Create(this.offsetStepper, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(80)),
                NSLayoutConstraint.Create(this.offsetStepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(this.offsetStepper, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, result, NSLayoutAttribute.Bottom, 1, 0),
            });

            return result;
        }

        AppKit.NSView CreateButtonsView()
        {
            NSStackView sv;

            var result = new ResizableView() { TranslatesAutoresizingMaskIntoConstraints = false };
            // Added to disposables so this container is released with the panel.
            this.disposables.Add(result);

            var divider = ControlFactory.MakeDivider(this.disposables, result);

            // The braces that follow only group the stack's setup; the three buttons are appended
            // left to right in add, edit, delete order with no gap between them.
            sv = ControlFactory.MakeStackView(this.disposables, result, ConstantTable.a(67), false);
            {
                sv.Orientation = NSUserInterfaceLayoutOrientation.Horizontal;
                sv.Spacing = 0;
                this.addButton = ControlFactory.MakeOptionPanelButton(this.disposables, sv, "IconsImages.ManageOptions_Add_alpha_216x136");
                this.editButton = ControlFactory.MakeOptionPanelButton(this.disposables, sv, "IconsImages.ManageOptions_Edit_alpha_216x136");
                this.deleteButton = ControlFactory.MakeOptionPanelButton(this.disposables, sv, "IconsImages.ManageOptions_Delete_alpha_216x136");
            }

            // The divider spans the top edge and the stack sits 5 points below it; the stack has
            // no bottom constraint, so the container's height comes from the minimum-height
            // constraint set in BuildLayout.
            result.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(divider, NSLayoutAttribute.Top, NSLayoutRelation.Equal, result, NSLayoutAttribute.Top,  1, 0),
                NSLayoutConstraint.Create(divider, NSLayoutAttribute.Left, NSLayoutRelation.Equal, result, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(divider, NSLayoutAttribute.Right, NSLayoutRelation.Equal, result, NSLayoutAttribute.Right,  1, 0),

                NSLayoutConstraint.Create(sv, NSLayoutAttribute.Top, NSLayoutRelation.Equal, divider, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(sv, NSLayoutAttribute.Left, NSLayoutRelation.Equal, result, NSLayoutAttribute.Left,  1, 0),
                NSLayoutConstraint.Create(sv, NSLayoutAttribute.Right, NSLayoutRelation.Equal, result, NSLayoutAttribute.Right,  1, 0),
            });

            return result;
        }

        void BindControls()
        {
            // Each localization and binding returns or registers a disposable, kept in disposables
            // so it is unhooked when the panel is disposed.
            this.disposables.Add(this.Localize(() => this.TitleText, "Toolbars.MathLibraryOptionsPanelTitle"));

            ControlFactory.LocalizeTextField(this.libraryLoadedLabel, "MathsChannels.LibraryLoaded", this.disposables);
            ControlFactory.LocalizeTextField(this.scaleLabel, "ReferenceWaveforms.VerticalScale", this.disposables);
            ControlFactory.LocalizeTextField(this.offsetLabel, "ReferenceWaveforms.VerticalOffset", this.disposables);
            // Calls SetScaleAndOffsetEnabled whenever ScaleAndOffsetEnabled changes on the
            // collections view model.
            ControlFactory.BindBoolAction(this.viewModel.MathChannelCollectionsViewModel, () => this.viewModel.MathChannelCollectionsViewModel.ScaleAndOffsetEnabled, this.SetScaleAndOffsetEnabled, this.disposables);

            ControlFactory.LocalizeButton(this.addButton, "CommonTerms.Add", this.disposables);
            ControlFactory.LocalizeButton(this.editButton, "CommonTerms.Edit", this.disposables);
            ControlFactory.LocalizeButton(this.deleteButton, "CommonTerms.Delete", this.disposables);

            // Each button runs its command on the collections view model; the returned binding is
            // stored so disposing the panel detaches it.
            this.disposables.Add(CommandBindingExtensions.BindCommand(this.addButton, this.viewModel.MathChannelCollectionsViewModel.CreateNewMathChannelCommand));
            this.disposables.Add(CommandBindingExtensions.BindCommand(this.editButton, this.viewModel.MathChannelCollectionsViewModel.EditMathChannelCommand));
            this.disposables.Add(CommandBindingExtensions.BindCommand(this.deleteButton, this.viewModel.MathChannelCollectionsViewModel.DeleteMathChannelCommand));
        }

        /// <summary>
        /// Enables or disables the steppers and their input fields together, so scale and offset
        /// are never left half editable.
        /// </summary>
        void SetScaleAndOffsetEnabled(bool v)
        {
            this.offsetStepper.IsEnabled = v;
            this.scaleStepper.IsEnabled = v;
            this.scaleInput.IsEnabled = v;
            this.offsetInput.IsEnabled = v;
        }

        protected override void Dispose(bool disposing)
        {
            // Managed cleanup only on an explicit dispose: the DataReloaded handler is detached
            // first so the table cannot call back into this view, then every subview and binding
            // in disposables is released.
            if (disposing)
            {
                this.loadedChannelsTable.DataReloaded -= this.UpdateLoadedState;
                this.disposables.Dispose();
            }

            // Runs in both the explicit and the finalizer path.
            base.Dispose(disposing);
        }
    }
}
