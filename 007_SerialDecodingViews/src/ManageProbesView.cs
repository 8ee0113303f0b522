using AppKit;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions.Probes;

namespace SerialDecodingViews
{
    /// <summary>
    /// Creates an Object that is specific to the ManageProbes View.
    /// </summary>
    ///
    public class ManageProbesView : ResizableView
    {
        private readonly ManageProbesViewModel _viewModel;
        private ThemedView _divider;
        private ThemedTextField2 _title;
        private InfoPopoverButton _infoButton;
        private NSView _header;
        private NSStackView _stackView;
        private ThemedButton3 _addButton;
        private ThemedButton3 _editButton;
        private ThemedButton3 _saveButton;
        private ThemedButton3 _deleteButton;
        private readonly CompositeDisposable  _disposables = new CompositeDisposable();

        /// <summary>
        /// This is the constructor that controls the design and type of the GUI
        /// </summary>
        /// <param name="viewModel">This has no layout, but contains the data binding.</param>
        public ManageProbesView(ManageProbesViewModel viewModel)
        {
            _viewModel = viewModel;

            Initialise();
            Constrain();
            Bind();
            // Called last, after Bind has attached the handlers, so values from the view model
            // reach the new view.
            _viewModel.Invalidate();
        }

        /// <summary>
        /// This function initialises the GUI components: a divider, a header with the title and an
        /// info button, and a stack view with the push buttons.
        /// </summary>
        void Initialise()
        {
            // The divider is passed this view and is pinned to its top edge in Constrain.
            _divider = ControlFactory.MakeDivider(_disposables, this);

            /// <summary>
            /// This section initialises the header with its title and info button
            /// </summary>
            _title = ControlFactory.MakeLabel(_disposables, null, false);

            // Autoresizing translation is off because the header's own layout places this button.
            _infoButton = new InfoPopoverButton("ContextHelp.ManageProbesEdit", "IconsImages.General_InfoButton_alpha_40x40") {TranslatesAutoresizingMaskIntoConstraints = false};
            _disposables.Add(_infoButton);

            _header = ControlFactory.MakeToolTipView(_title, _infoButton, _disposables);

            // The header's height is fixed, so its title and info button must fit in that height.
            var headerHeight = NSLayoutConstraint.Create(_header, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ValueSource.a(22));
            _header.AddConstraint(headerHeight);

            AddSubview(_header);

            /// <summary>
            /// Add in the push buttons into a stackview, to help with positioning of in the gui.
            /// </summary>
            _stackView = ControlFactory.MakeStackView(_disposables, this, ValueSource.a(67), false);
            // Horizontal with no spacing, so the four buttons sit in one row with no gaps.
            _stackView.Orientation = NSUserInterfaceLayoutOrientation.Horizontal;
            _stackView.Spacing = 0;

            _addButton    = ControlFactory.MakeOptionPanelButton(_disposables, _stackView, "IconsImages.ManageOptions_Add_alpha_216x136");
            _editButton   = ControlFactory.MakeOptionPanelButton(_disposables, _stackView, "IconsImages.ManageOptions_Edit_alpha_216x136");
            _saveButton   = ControlFactory.MakeOptionPanelButton(_disposables, _stackView, "IconsImages.ManageOptions_Save_alpha_216x136");
            _deleteButton = ControlFactory.MakeOptionPanelButton(_disposables, _stackView, "IconsImages.ManageOptions_Delete_alpha_216x136");
        }

        /// <summary>
        /// Function is a declaration for the constraints: the divider at the top, the header below it and
        /// the stack view below the header, each spanning the width of the view.
        /// </summary>
        void Constrain()
        {
            // Divider, header and stack view are chained top to bottom, with 5 points between
            // each; the stack view's bottom ties to this view's bottom, which closes the vertical
            // chain.
            AddConstraints(new[]
            {
                 NSLayoutConstraint.Create(_divider,   NSLayoutAttribute.Top,    NSLayoutRelation.Equal, this,     NSLayoutAttribute.Top,    1, 0),
                 NSLayoutConstraint.Create(_divider,   NSLayoutAttribute.Left,   NSLayoutRelation.Equal, this,     NSLayoutAttribute.Left,   1, 0),
                 NSLayoutConstraint.Create(_divider,   NSLayoutAttribute.Right,  NSLayoutRelation.Equal, this,     NSLayoutAttribute.Right,  1, 0),

                 NSLayoutConstraint.Create(_header,    NSLayoutAttribute.Top,    NSLayoutRelation.Equal, _divider, NSLayoutAttribute.Bottom, 1, 5),
                 NSLayoutConstraint.Create(_header,    NSLayoutAttribute.Left,   NSLayoutRelation.Equal, this,     NSLayoutAttribute.Left,   1, 0),
                 NSLayoutConstraint.Create(_header,    NSLayoutAttribute.Right,  NSLayoutRelation.Equal, this,     NSLayoutAttribute.Right,  1, 0),

                 NSLayoutConstraint.Create(_stackView, NSLayoutAttribute.Top,    NSLayoutRelation.Equal, _header,  NSLayoutAttribute.Bottom, 1, 5),
                 NSLayoutConstraint.Create(_stackView, NSLayoutAttribute.Left,   NSLayoutRelation.Equal, this,     NSLayoutAttribute.Left,   1, 0),
                 NSLayoutConstraint.Create(_stackView, NSLayoutAttribute.Right,  NSLayoutRelation.Equal, this,     NSLayoutAttribute.Right,  1, 0),
                 NSLayoutConstraint.Create(_stackView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this,     NSLayoutAttribute.Bottom, 1, 5),
            });
        }

        /// <summary>
        /// This function localises the title and the buttons and binds them to the view model.
        /// </summary>
        void Bind()
        {
            ControlFactory.LocalizeTextField(_title, "Probes.Manage", _disposables);

            ControlFactory.LocalizeButton(_addButton,    "CommonTerms.Add",    _disposables);
            ControlFactory.LocalizeButton(_editButton,   "CommonTerms.Edit",   _disposables);
            ControlFactory.LocalizeButton(_saveButton,   "CommonTerms.Save",   _disposables);
            ControlFactory.LocalizeButton(_deleteButton, "CommonTerms.Delete", _disposables);

            // Edit and Save share one slot: both handlers set both buttons, so whichever value
            // changed last decides which one shows.
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.EditVisible, OnEditVisibleChanged));
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.SaveVisible, OnSaveVisibleChanged));

            // Each binding goes into _disposables so the button stops using its command once the
            // view is disposed.
            _disposables.Add(CommandBindingExtensions.BindCommand(_addButton,    _viewModel.AddProbe));
            _disposables.Add(CommandBindingExtensions.BindCommand(_editButton,   _viewModel.EditProbeInLibrary));
            _disposables.Add(CommandBindingExtensions.BindCommand(_saveButton,   _viewModel.SaveLoadedProbeToLibrary));
            _disposables.Add(CommandBindingExtensions.BindCommand(_deleteButton, _viewModel.DeleteProbe));
        }

        /// <summary>
        /// Shows the save button and hides the edit button when saving is possible.
        /// </summary>
        private void OnSaveVisibleChanged(bool saveVisible)
        {
            // The two buttons are always set to opposite states, so exactly one of Edit and Save
            // is visible.
            _editButton.Hidden = saveVisible;
            _saveButton.Hidden = !saveVisible;
        }

        /// <summary>
        /// Shows the edit button and hides the save button when editing is possible.
        /// </summary>
        private void OnEditVisibleChanged(bool editVisible)
        {
            _editButton.Hidden = !editVisible;
            _saveButton.Hidden = editVisible;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the localizations, visibility handlers and command bindings gathered
                // while the view was built.
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
