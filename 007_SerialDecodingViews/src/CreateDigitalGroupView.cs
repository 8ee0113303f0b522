/*
 * Builds a small AppKit panel with a read-only heading, an info popover button beside it and a
 * full-width button bound to the view model's create-group command. The constructor lays out the
 * controls first, then attaches localisation and the command binding, then calls the view model's
 * Invalidate. Every control and every binding subscription goes into one CompositeDisposable,
 * which is released when the view is disposed.
 */
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.DigitalChannels;
using System.Reactive.Disposables;


namespace SerialDecodingViews
{
    public class CreateDigitalGroupView : NSView
    {
        private readonly CreateDigitalGroupViewModel _vm;
        /// <summary>
        /// Holds both the child controls and the disposables returned by Localize and BindCommand,
        /// so one Dispose call releases them all.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        // Controls
        private ThemedButton3 m_createGroupButton;
        private InfoPopoverButton m_infoText;
        private ThemedTextField2 m_channelGroupNameTextBox;

        public CreateDigitalGroupView(CreateDigitalGroupViewModel vm)
        {
            _vm = vm;

            // The controls must exist before SetUpBindingsAndLocalisation runs, because it calls
            // Localize and BindCommand on these fields; swapping the two calls would leave those
            // fields null.
            CreateControls();
            SetUpBindingsAndLocalisation();

            // Runs last, once the button is already bound to CreateGroupCommand.
            _vm.Invalidate();
        }

        private void CreateControls()
        {
            // The panel is sized by the constraints below and by its parent, not by an
            // autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            m_createGroupButton = new ThemedButton3() { TranslatesAutoresizingMaskIntoConstraints = false };
            _compositeDisposable.Add(m_createGroupButton);
            AddSubview(m_createGroupButton);

            m_infoText = new InfoPopoverButton("DigitalPorts.CreateGroupInfoText", "IconsImages.General_InfoButton_alpha_40x40") { TranslatesAutoresizingMaskIntoConstraints = false };
            _compositeDisposable.Add(m_infoText);
            AddSubview(m_infoText);

            // Turning off editing, bezel, border and background makes the text field draw as a
            // plain read-only label.
            m_channelGroupNameTextBox = new ThemedTextField2()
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
            _compositeDisposable.Add(m_channelGroupNameTextBox);
            AddSubview(m_channelGroupNameTextBox);

            // Vertically, the info button is pinned to the top and the heading is centred on it
            // with a fixed 15-point height. The button sits 5 points under the heading, is 22
            // points tall and reaches the bottom edge. The panel's height is therefore the info
            // button's centre plus 7.5 + 5 + 22 points. Horizontally, the heading starts at the
            // left edge and may be narrower than the panel, the info button sits 20 points right
            // of the heading, and the button spans the full width.
            AddConstraints(new[] {
                NSLayoutConstraint.Create(m_infoText, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0f),
                NSLayoutConstraint.Create(m_infoText, NSLayoutAttribute.Left, NSLayoutRelation.Equal, m_channelGroupNameTextBox, NSLayoutAttribute.Right, 1.0f, 20f),
                NSLayoutConstraint.Create(m_channelGroupNameTextBox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(m_channelGroupNameTextBox, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1.0f, 0),
                NSLayoutConstraint.Create(m_channelGroupNameTextBox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 15f),
                NSLayoutConstraint.Create(m_channelGroupNameTextBox, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, m_infoText, NSLayoutAttribute.CenterY, 1.0f, 0),
                NSLayoutConstraint.Create(m_createGroupButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, m_channelGroupNameTextBox, NSLayoutAttribute.Bottom, 1.0f, 5),
                NSLayoutConstraint.Create(m_createGroupButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(m_createGroupButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0),
                NSLayoutConstraint.Create(m_createGroupButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0),
                NSLayoutConstraint.Create(m_createGroupButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 22.0f)
            });
        }

        /// <summary>
        /// Each call returns a disposable that is kept, so the localisation and the command binding
        /// end with the view.
        /// </summary>
        private void SetUpBindingsAndLocalisation()
        {
            _compositeDisposable.Add(m_channelGroupNameTextBox.Localize("DigitalPorts.DigitalGroups"));
            _compositeDisposable.Add(m_createGroupButton.BindCommand(_vm.CreateGroupCommand));
            _compositeDisposable.Add(m_createGroupButton.Localize("DigitalPorts.CreateGroup"));
        }

        protected override void Dispose(bool disposing)
        {
            // Only the explicit dispose path releases the shared set; with disposing false it goes
            // straight to the base class.
            if (disposing)
            {
                _compositeDisposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
