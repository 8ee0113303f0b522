/*
 * Builds a reference-waveform manage section in AppKit: a label, a choice grid, save and remove
 * buttons, and a properties view obtained from the view locator, all laid out with Auto Layout.
 * The constructor creates the layout, then attaches bindings, then calls Invalidate on the view
 * model. Most constraints are fixed, but the vertical placement of the grid and buttons comes from
 * one of two alternative constraint sets, which UpdateManageMode swaps as IsManageEnabled changes.
 * Button clicks run the view model's commands, and subviews and bindings are held in one
 * CompositeDisposable that Dispose releases.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ReferenceWaveforms;

namespace SerialDecodingViews
{
    public class ReferenceWaveformManageSectionView : NSView
    {
        private ReferenceWaveformManageSectionViewModel viewModel;
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private ThemedTextField2 manageLabel;
        private ChoiceGridView choiceGrid;
        private ThemedButton3 saveButton;
        private ThemedButton3 removeButton;
        private NSView propertiesView;
        private NSLayoutConstraint[] expandedConstraints;
        private NSLayoutConstraint[] collapsedConstraints;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();
        private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();

        /// <summary>
        /// Order matters: Bind reads fields that CreateLayout assigns, and Invalidate is called
        /// only once the bindings are attached.
        /// </summary>
        public ReferenceWaveformManageSectionView(ReferenceWaveformManageSectionViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.CreateLayout();
            this.Bind();
            this.viewModel.Invalidate();
        }

        private void CreateLayout()
        {
            this.TranslatesAutoresizingMaskIntoConstraints = false;
            this.manageLabel = new ThemedTextField2()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                DrawsBackground = false
            };
            this.choiceGrid = new ChoiceGridView(this.viewModel, () => this.viewModel.ReferenceWaveformChoices, 4, null);
            this.choiceGrid.TranslatesAutoresizingMaskIntoConstraints = false;
            this.saveButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            this.removeButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            // The view is chosen by the runtime type of the properties view model; the `as` cast
            // gives null for a non-NSView result, and the layout below assumes a non-null view.
            this.propertiesView = this.viewLocator.CreateView(this.viewModel.ReferenceWaveformPropertiesVm.GetType(), this.viewModel.ReferenceWaveformPropertiesVm) as NSView;
            this.AddSubview(this.manageLabel);
            this.AddSubview(this.choiceGrid);
            this.AddSubview(this.saveButton);
            this.AddSubview(this.removeButton);
            this.AddSubview(this.propertiesView);
            // Registering the subviews here makes this view their owner, so disposing it disposes
            // them as well.
            this.disposables.Add(this.manageLabel);
            this.disposables.Add(this.choiceGrid);
            this.disposables.Add(this.saveButton);
            this.disposables.Add(this.removeButton);
            this.disposables.Add(this.propertiesView);
            // These constraints fix sizes and horizontal placement: 44-high label and grid, 80×24
            // buttons 6 apart, and the properties view 10 below the buttons, stretching to the
            // bottom. No vertical position for the grid or buttons is set here; that comes from
            // the swappable sets below.
            this.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.manageLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this.manageLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this.manageLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this.manageLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 44.0f),

                NSLayoutConstraint.Create(this.choiceGrid, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(this.choiceGrid, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0),
                NSLayoutConstraint.Create(this.choiceGrid, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 44.0f),

                NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 24f),
                NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, 80f),
                NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.removeButton, NSLayoutAttribute.Bottom, 1.0f, 0),
                NSLayoutConstraint.Create(this.removeButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.saveButton, NSLayoutAttribute.Top, 1.0f, 0),
                NSLayoutConstraint.Create(this.removeButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.saveButton, NSLayoutAttribute.Right, 1.0f, 6f),
                NSLayoutConstraint.Create(this.removeButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 24f),
                NSLayoutConstraint.Create(this.removeButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, 80f),
                NSLayoutConstraint.Create(this.removeButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.propertiesView, NSLayoutAttribute.Top, 1.0f, -10f),

                NSLayoutConstraint.Create(this.propertiesView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(this.propertiesView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0),
                NSLayoutConstraint.Create(this.propertiesView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0)
            });
            // Expanded: grid 5 below the label, buttons 15 below the grid. Traced: label 0–44,
            // grid 49–93, buttons 108–132, properties view from 142.
            this.expandedConstraints = new[]
            {
                NSLayoutConstraint.Create(this.choiceGrid, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.manageLabel, NSLayoutAttribute.Bottom, 1.0f, 5f),
                NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.choiceGrid, NSLayoutAttribute.Bottom, 1.0f, 15f)
            };
            // Collapsed: buttons 15 below the label, skipping the hidden grid. Traced: buttons
            // 59–83, properties view from 93. Both sets constrain saveButton.Top, so only one may
            // be installed at a time.
            this.collapsedConstraints = new[]
            {
                NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.manageLabel, NSLayoutAttribute.Bottom, 1.0f, 15f)
            };
            // Installs the starting set from the view model's current value, before any binding
            // exists.
            this.UpdateManageMode(this.viewModel.IsManageEnabled);
        }

        private void Bind()
        {
            this.disposables.Add(this.manageLabel.Localize("ReferenceWaveforms.Manage"));
            this.disposables.Add(this.saveButton.Localize("ReferenceWaveforms.Save"));
            // Both buttons are enabled only while manage mode is on, the same flag that expands
            // the section.
            this.disposables.Add(this.saveButton.AttachPropertyUp<bool>(() => this.saveButton.Enabled, this.viewModel, () => this.viewModel.IsManageEnabled));
            this.disposables.Add(this.removeButton.Localize("ReferenceWaveforms.Remove"));
            this.disposables.Add(this.removeButton.AttachPropertyUp<bool>(() => this.removeButton.Enabled, this.viewModel, () => this.viewModel.IsManageEnabled));
            // Re-runs UpdateManageMode whenever IsManageEnabled changes, so the layout follows the
            // view model after construction.
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.IsManageEnabled, this.UpdateManageMode));
            // The click handlers are not in the disposable list; Dispose detaches them explicitly.
            this.saveButton.Clicked += new EventHandler(this.OnSaveClicked);
            this.removeButton.Clicked += new EventHandler(this.OnRemoveClicked);
        }

        /// <summary>
        /// Hides the grid and properties view when manage mode is off, then swaps constraint sets.
        /// The outgoing set is removed before the incoming one is added, so two saveButton.Top
        /// constraints never coexist and conflict.
        /// </summary>
        private void UpdateManageMode(bool isManageEnabled)
        {
            this.choiceGrid.Hidden = isManageEnabled == false;
            this.propertiesView.Hidden = isManageEnabled == false;
            if (isManageEnabled)
            {
                this.RemoveConstraints(this.collapsedConstraints);
                this.AddConstraints(this.expandedConstraints);
                return;
            }

            this.RemoveConstraints(this.expandedConstraints);
            this.AddConstraints(this.collapsedConstraints);
        }

        private void OnSaveClicked(object sender, EventArgs e)
        {
            // The command runs with a null parameter; all it needs comes from the view model.
            this.viewModel.SaveCommand.Execute((object)null);
        }

        private void OnRemoveClicked(object sender, EventArgs e)
        {
            this.viewModel.RemoveCommand.Execute((object)null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate over the same target and method compares equal to the one added
                // in Bind, so this removes the original subscription.
                this.saveButton.Clicked -= new EventHandler(this.OnSaveClicked);
                this.removeButton.Clicked -= new EventHandler(this.OnRemoveClicked);
                // Runs after the handlers are detached and disposes the subviews and bindings
                // together; base.Dispose runs whether or not disposing is true.
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
