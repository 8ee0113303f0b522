/*
 * Builds an AppKit details panel for a maths channel and connects it to a
 * MathsChannelDetailsViewModel. The constructor has a fixed order: it creates the subviews, lays
 * them out with Auto Layout constraints, binds labels, text boxes, a two-option choice view and a
 * reset button to the view model, and finally calls Invalidate on the view model. The factory
 * calls and bindings receive one shared CompositeDisposable, and the view disposes it when it is
 * disposed. A nested range view, found through the view locator from the view model's range view
 * model, fills the area below the units row.
 */
namespace SerialDecodingViews
{
    using System;
    using System.Reactive.Disposables;

    using AppKit;
    using Foundation;

    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.ViewLocation;

    using Velbebex.ViewModels.MathsChannels.ValidatingTabs;

    public class MathsChannelDetailsView : ResizableView
    {
        /// <summary>
        /// Supplied through the IoC constructor. It is the source for every binding and command,
        /// and it receives the units text written by OnUnitsChanged.
        /// </summary>
        private readonly MathsChannelDetailsViewModel vm;

        private ThemedTextField2 channelNameLabel;
        private ThemedTextField2 channelNameValueLabel;
        private ThemedView channelNameContainer;
        private ThemedTextField2 colourLabel;
        private ColorPickerView<MathsChannelDetailsViewModel> colourRectangle;
        private ThemedTextField2 unitsLabel;
        private ThemedTextField2 siPrefixEditableLabel;
        private ThemedView unitsContainer;
        private ThemedTextField2 useSiPrefixLabel;
        private BoundView<MathsChannelDetailsViewModel> siPrefixChoiceView;
        private ThemedButton3 resetUnitsButton;
        private NSView mathsChannelRangeView;
        /// <summary>
        /// Collects the subviews and bindings created here so that Dispose can release them in one
        /// call.
        /// </summary>
        private readonly CompositeDisposable disposables;
        /// <summary>
        /// Resolved from the default IoC container when the field is initialised, which happens
        /// before the constructor body runs. This means it is ready when AddItems needs it.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

        [IoCConstructor]
        public MathsChannelDetailsView(MathsChannelDetailsViewModel vm)
        {
            this.vm = vm;

            // Must exist before BuildView, because every factory call in AddItems and
            // AddDataBindings is passed this collection.
            this.disposables = new CompositeDisposable();
            // AddItems has to run before AddLayoutConstraints and AddDataBindings, since both of
            // them read the control fields it assigns.
            BuildView();
            AddDataBindings();
            // Runs last, after all bindings are in place.
            this.vm.Invalidate();
        }

        private void BuildView()
        {
            // Turns off autoresizing-mask constraints so that the explicit constraints below and
            // the parent's constraints do not conflict with generated ones.
            this.TranslatesAutoresizingMaskIntoConstraints = false;
            AddItems();
            AddLayoutConstraints();
        }

        private void AddItems()
        {
            this.channelNameLabel = ControlFactory.MakeLabel(this.disposables, this, false);
            this.channelNameContainer = ControlFactory.MakeContainer(this.disposables, this);
            // The name text box sits inside a container. The container, not the text box, is the
            // view whose border shows name validity in AddDataBindings.
            this.channelNameValueLabel = ControlFactory.MakeDefaultTextBox(this.disposables, this.channelNameContainer);

            this.colourLabel = ControlFactory.MakeLabel(this.disposables, this, false);
            // The colour well is linked to the view model's Colour property by the given
            // expression.
            this.colourRectangle = ControlFactory.MakeColorWell(this.vm, vm => vm.Colour, this.disposables, this);

            this.unitsLabel = ControlFactory.MakeLabel(this.disposables, this, false);
            this.unitsContainer = ControlFactory.MakeContainer(this.disposables, this);
            // The units text box is placed inside its own container and made editable. Edits reach
            // the view model only through OnUnitsChanged.
            this.siPrefixEditableLabel = ControlFactory.MakeDefaultTextBox(this.disposables, this.unitsContainer);
            this.siPrefixEditableLabel.Editable = true;

            this.useSiPrefixLabel = ControlFactory.MakeLabel(this.disposables, this, false);

            this.siPrefixChoiceView = new BoundView<MathsChannelDetailsViewModel>(this.vm, default(BindingMode), 2);
            // Registering the choice view here disposes it together with this view. It still has
            // to be added as a subview separately.
            this.disposables.Add(this.siPrefixChoiceView);
            AddSubview(this.siPrefixChoiceView);

            this.resetUnitsButton = ControlFactory.MakeButton(this.disposables, this, 22, false);

            // The kind of view created depends on the runtime type of MathsChannelRangeViewModel,
            // so a different range view model type can produce a different view.
            this.mathsChannelRangeView = this.viewLocator.CreateView(vm.MathsChannelRangeViewModel.GetType(), vm.MathsChannelRangeViewModel) as NSView;

            {
                this.disposables.Add(this.mathsChannelRangeView); // Ensure that CollectionStackView's ViewModel is also Disposed
            }

            AddSubview(this.mathsChannelRangeView);
        }

        private void AddLayoutConstraints()
        {
            // Layout: the name column is inset 9 points from the left, with its label 10 points
            // from the top and the 22-point container 5 points below the label. The colour column
            // starts 16 points right of the name container. The units row starts 15 points below
            // the name container. The Use SI prefix column and the reset button each sit 16 points
            // to the right of their left neighbour. The range view starts 5 points below the
            // button and is pinned to the left, right and bottom edges, so it takes the remaining
            // height. Widths come from ConstantTable.c.
            this.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.channelNameLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(this.channelNameLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 9),
                NSLayoutConstraint.Create(this.channelNameLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, (nfloat)ConstantTable.c(30)),

                NSLayoutConstraint.Create(this.channelNameContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.channelNameLabel, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(this.channelNameContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 9),
                NSLayoutConstraint.Create(this.channelNameContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, (nfloat)ConstantTable.c(30)),
                NSLayoutConstraint.Create(this.channelNameContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

                NSLayoutConstraint.Create(this.colourLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(this.colourLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.colourRectangle, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.colourLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, (nfloat)ConstantTable.c(30)),

                NSLayoutConstraint.Create(this.colourRectangle, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.colourLabel, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(this.colourRectangle, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.channelNameContainer, NSLayoutAttribute.Right, 1, 16),
                NSLayoutConstraint.Create(this.colourRectangle, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, (nfloat)ConstantTable.c(15)),
                NSLayoutConstraint.Create(this.colourRectangle, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

                NSLayoutConstraint.Create(this.unitsLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.channelNameContainer, NSLayoutAttribute.Bottom, 1, 15),
                NSLayoutConstraint.Create(this.unitsLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 9),
                NSLayoutConstraint.Create(this.unitsLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.unitsContainer, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(this.unitsContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.unitsLabel, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(this.unitsContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 9),
                NSLayoutConstraint.Create(this.unitsContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, (nfloat)ConstantTable.c(30)),
                NSLayoutConstraint.Create(this.unitsContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

                NSLayoutConstraint.Create(this.useSiPrefixLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.unitsLabel, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this.useSiPrefixLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.unitsContainer, NSLayoutAttribute.Right, 1, 16),
                NSLayoutConstraint.Create(this.useSiPrefixLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.siPrefixChoiceView, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(this.siPrefixChoiceView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.useSiPrefixLabel, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(this.siPrefixChoiceView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.unitsContainer, NSLayoutAttribute.Right, 1, 16),
                NSLayoutConstraint.Create(this.siPrefixChoiceView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, (nfloat)ConstantTable.c(15)),
                NSLayoutConstraint.Create(this.siPrefixChoiceView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

                NSLayoutConstraint.Create(this.resetUnitsButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.siPrefixChoiceView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this.resetUnitsButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.siPrefixChoiceView, NSLayoutAttribute.Right, 1, 16),
                NSLayoutConstraint.Create(this.resetUnitsButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, (nfloat)ConstantTable.c(15)),
                NSLayoutConstraint.Create(this.resetUnitsButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

                NSLayoutConstraint.Create(this.mathsChannelRangeView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.resetUnitsButton, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(this.mathsChannelRangeView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.mathsChannelRangeView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.mathsChannelRangeView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        private void AddDataBindings()
        {
            // Label and button captions are looked up by localisation key. The resulting
            // subscriptions are kept in the shared disposables.
            ControlFactory.LocalizeTextField(this.channelNameLabel, "CommonTerms.Name", this.disposables);
            ControlFactory.LocalizeTextField(this.unitsLabel, "CommonTerms.Units", this.disposables);
            ControlFactory.LocalizeTextField(this.colourLabel, "CommonTerms.Colour", this.disposables);
            ControlFactory.LocalizeTextField(this.useSiPrefixLabel, "SIUnits.UseSIPrefix", this.disposables);
            ControlFactory.LocalizeButton(this.resetUnitsButton, "MathsChannels.UnitReset", this.disposables);

            // Two-way binding: the same ChannelName expression is used to read the value into the
            // text box and to write edits back.
            ControlFactory.BindTextBoxTwoWay(this.vm, this.channelNameValueLabel, () => this.vm.ChannelName, () => this.vm.ChannelName, this.disposables);
            // The container border follows IsChannelNameValid, so an invalid name is shown around
            // the text box rather than on it.
            ControlFactory.BindBorderValidity(this.vm, this.channelNameContainer, () => this.vm.IsChannelNameValid, this.disposables);
            // One-way from the view model's Units to the text box. Edits go back through
            // OnUnitsChanged instead of a direct setter, so the length cap is applied before the
            // view model sees the value.
            ControlFactory.BindTextBoxOneWay(this.vm, this.siPrefixEditableLabel, () => this.vm.Units, this.OnUnitsChanged, this.disposables);

            // Each option runs its own command when chosen, and a view model boolean (IsNotSIUnit
            // here, IsSIUnit for Yes) marks which option is selected. Both option captions are
            // centred.
            this.siPrefixChoiceView.Bind(this.vm.SetNoCommand, vm => vm.IsNotSIUnit, "CommonTerms.No", null, null, null, true, true, false, -1, -1).TextAlignment = NSTextAlignment.Center;
            this.siPrefixChoiceView.Bind(this.vm.SetYesCommand, vm => vm.IsSIUnit, "CommonTerms.Yes", null, null, null, true, false, true, -1, -1).TextAlignment = NSTextAlignment.Center;

            // Clicking the button runs ResetToBestGuessUnitCommand. The returned binding is kept
            // so it is released when the view is disposed.
            this.disposables.Add(CommandBindingExtensions.BindCommand(this.resetUnitsButton, this.vm.ResetToBestGuessUnitCommand));
        }

        private void OnUnitsChanged(object sender, EventArgs args)
        {
            // The sender is expected to be a notification whose Object is the edited text field.
            // Any other Object type causes an ArgumentException.
            if (!((sender as NSNotification).Object is NSTextField textField))
            {
                throw new ArgumentException("Sender.Object is not a NSTextField.");
            }

            // Limits units to 6 characters. For example, typing "Volts/s" (7 characters) rewrites
            // the field to "Volts/" before the value is stored.
            if (textField.StringValue.Length > 6)
            {
                textField.StringValue = textField.StringValue.Substring(0, 6);
            }
            // Runs on every change notification, including ones that were not truncated.
            vm.Units = textField.StringValue;
        }

        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on the explicit-dispose path. That single call
            // disposes everything collected in disposables.
            if (disposing)
            {
                // Free managed resources
                this.disposables.Dispose();
            }
            // The base class dispose is called on both the disposing and finalizer paths.
            base.Dispose(disposing);
        }
    }
}
