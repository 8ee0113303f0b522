/*
 * A base view that stacks a read-only, localized header above a grid for picking a packet display
 * type from a view model. The constructor creates both subviews, pins them with constraints, then
 * localizes the header with a key each subclass supplies. The header, the grid and the
 * localization binding all go into one disposable set, which is released when the view is
 * disposed.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace SerialDecodingViews
{
	public abstract class PacketDisplayFormatView : NSView
    {
        /// <summary>
        /// Holds the header, the grid and the localization subscription, so one Dispose call
        /// releases all three.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly PacketDisplayFormatViewModelBase itemViewModel;
        private ThemedTextField2 header;
        private NSView inspector;

        public PacketDisplayFormatView(PacketDisplayFormatViewModelBase viewModel)
        {
            this.itemViewModel = viewModel;

            // The order matters: layout refers to the header and the grid, so both must exist
            // first, and SetVisuals needs the header.
            this.SetupComponents();
            this.SetupLayouts();
            this.SetVisuals();
        }

        private void SetupComponents()
        {
            // Lets a parent place this view with auto layout constraints instead of an
            // autoresizing mask.
            this.TranslatesAutoresizingMaskIntoConstraints = false;

            this.header = new ThemedTextField2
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
            this.disposables.Add(this.header);

            this.AddSubview(this.header);

            // The grid binds the view model's DisplayType to the choices in AvailableDisplayTypes.
            // Each choice is labelled with a key built from its value, so a value printing as Hex
            // gives "SerialDecoding.ByteDisplayType_Hex".
            this.inspector = new CollectionGridView<PacketDisplayFormatViewModelBase>(
                this.itemViewModel,
                vm => vm.DisplayType,
                vm => vm.AvailableDisplayTypes,
                type => "SerialDecoding." + "ByteDisplayType" + "_" + type,
                null,
                default(BindingMode),
                true,
                5,
                null,
                -1,
                -1
            );

            this.disposables.Add(this.inspector);

            this.AddSubview(this.inspector);
        }

        private void SetupLayouts()
        {
            // Places the header at the top, full width, 20 points tall, and the grid 5 points
            // below it, reaching the bottom. The grid is held at 4 points, so the required height
            // is 20 + 5 + 4 = 29.
            this.AddConstraints(
                NSLayoutConstraint.Create(this.header, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this.header, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this.header, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this.header, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 20.0f),
                NSLayoutConstraint.Create(this.inspector, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.header, NSLayoutAttribute.Bottom, 1.0f, 5.0f),
                NSLayoutConstraint.Create(this.inspector, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this.inspector, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this.inspector, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
                NSLayoutConstraint.Create(this.inspector, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 4.0f));
        }

        private void SetVisuals()
        {
            this.disposables.Add(this.header.Localize(this.LocalizationKey));
        }

        /// <summary>
        /// Read from the constructor through SetVisuals before a subclass constructor body runs, so
        /// an override must not depend on fields set there.
        /// </summary>
        protected abstract string LocalizationKey { get; }

        protected override void Dispose(bool disposing)
        {
            // Managed subviews are released only on explicit disposal; base.Dispose runs in both
            // cases.
            if (disposing)
            {
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
