/*
 * Shows a bandwidth filter picker: a localized caption above a grid of choices bound to the view
 * model's BwFilter and BwFilterChoices. The constructor builds the views and constraints, then
 * binds the caption text and an availability handler, and only then invalidates the view model.
 * When availability changes, UpdateAvailability swaps which one of two spare bottom constraints is
 * installed, either letting the grid set the view's bottom or collapsing the view. Everything it
 * subscribes to goes into one CompositeDisposable, which Dispose releases.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.ChannelOptions;

namespace SerialDecodingViews
{
    public class BandwidthFilterView : NSView
    {
        private ChannelBandwidthFilterOptionViewModel viewModel;
        private ThemedTextField2 label;
        private CollectionGridView<ChannelBandwidthFilterOptionViewModel> filterGrid;
        /// <summary>
        /// Ties the grid's bottom to this view's bottom; installed only while the view model
        /// reports availability.
        /// </summary>
        private NSLayoutConstraint gridBottomConstraint;
        /// <summary>
        /// Pins this view's bottom to its own top, which gives it zero height; installed in place
        /// of gridBottomConstraint when unavailable.
        /// </summary>
        private NSLayoutConstraint collapsedConstraint;
        /// <summary>
        /// Holds the grid, the caption localization and the availability subscription so a single
        /// Dispose call releases them all.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private nfloat gridHeight = (nfloat)ConstantTable.c(21);

        /// <summary>
        /// Neither bottom constraint is installed here; one is added only when UpdateAvailability
        /// runs.
        /// </summary>
        public BandwidthFilterView(ChannelBandwidthFilterOptionViewModel viewModel)
        {
            this.viewModel = viewModel;
            CreateLayout();
            Bind();
            // Runs after Bind, so the availability handler is already attached when the view model
            // is invalidated.
            this.viewModel.Invalidate();
        }

        private void CreateLayout()
        {
            // The caption sits inside its own fixed-height container so the grid can be placed
            // below a stable band.
            NSView labelContainer = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            AddSubview(labelContainer);

            label = new ThemedTextField2()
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
            labelContainer.AddSubview(label);

            // The key selector builds a string per choice by concatenation, so a choice X becomes
            // "Toolbars.BandwidthXLabel".
            filterGrid = new CollectionGridView<ChannelBandwidthFilterOptionViewModel>(
                viewModel,
                vm => vm.BwFilter,
                vm => vm.BwFilterChoices,
                bwFilter => "Toolbars.Bandwidth" + bwFilter + "Label",
                null,
                default(BindingMode),
                true,
                3,
                null,
                -1,
                -1);
            disposables.Add(filterGrid);
            AddSubview(filterGrid);

            gridBottomConstraint = NSLayoutConstraint.Create(filterGrid, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0);
            collapsedConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0);

            // Inside the container the caption is pinned left and to the bottom, while its top and
            // right may fall short, so shorter text stays bottom-left.
            labelContainer.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, labelContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, labelContainer, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, labelContainer, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, labelContainer, NSLayoutAttribute.Right, 1, 0)
            });

            // Stacks the container at the top, then the grid 5 points below it, both spanning the
            // full width, with the grid's height fixed to gridHeight.
            AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(labelContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(labelContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(labelContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(labelContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, (nfloat)ConstantTable.a(19)),
                NSLayoutConstraint.Create(filterGrid, NSLayoutAttribute.Top, NSLayoutRelation.Equal, labelContainer, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(filterGrid, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(filterGrid, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(filterGrid, NSLayoutAttribute.Bottom, NSLayoutRelation.GreaterThanOrEqual, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(filterGrid, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, gridHeight)
            });
        }

        private void Bind()
        {
            disposables.Add(label.Localize("Toolbars.ChannelBandwidthQuickOptionLabel"));
            disposables.Add(filterGrid);
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsAvailable, UpdateAvailability));
        }

        /// <summary>
        /// Subscriptions are released only on the explicit disposing path, before the base NSView
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Removes whichever of the two constraints is present before adding one, so repeated calls
        /// never install both or a duplicate.
        /// </summary>
        private void UpdateAvailability(bool isAvailable)
        {
            if (Constraints.Contains(gridBottomConstraint))
                RemoveConstraint(gridBottomConstraint);
            if (Constraints.Contains(collapsedConstraint))
                RemoveConstraint(collapsedConstraint);
            AddConstraint(isAvailable ? gridBottomConstraint : collapsedConstraint);
        }
    }
}
