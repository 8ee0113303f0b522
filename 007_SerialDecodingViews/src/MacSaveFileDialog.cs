namespace SerialDecodingViews
{
    using Velbebex.Common.Types.File;
    using Velbebex.Interfaces.UI;
    using Velbebex.GarraRio.Gui;
    using Velbebex.ViewModels.Dialogs.File;

    /// <summary>
    /// Represents a common dialog box that is displayed when the user 
    /// selects a Save or Save As menu command.
    /// </summary>
    public class MacSaveFileDialog : MacSaveFileDialog2, ISaveFileDialog
    {
        /// <summary>
        /// Private view model (required for setting FilePath property)
        /// </summary>
        private SaveDialogViewModel _viewModel;

        /// <summary>
        /// Private field to access the create prompt property
        /// </summary>
        private bool _createPrompt;

        /// <summary>
        /// Private field to access the overwrite prompt property
        /// </summary>
        private bool _overwritePrompt;

        /// <summary>
        /// Initializes a new instance of the MacSaveFileDialog class.
        /// </summary>
        public MacSaveFileDialog(SaveDialogViewModel viewModel)
            : base(viewModel)
        {
            // The derived view model is kept because the base class only holds it as
            // FileDialogViewModelBase.
            _viewModel = viewModel;

            // A read-only view model is offered no save types, otherwise all types are offered.
            var types = _viewModel.IsReadOnly
             ? SaveFilters.None 
             : SaveFilters.All;

            // Runs after the base constructor, so the save options are layered over the open
            // options that the base class already applied.
            FileDialogs.SetSaveOptions(this, types, null);
        }

        #region ISaveFileDialog

        /// <summary>
        /// Gets or sets a value indicating whether the dialog box prompts the user for permission 
        /// to create a file if the file does not exist. 
        /// </summary>
        public bool CreatePrompt
        {
            get
            {
                return _createPrompt;
            }

            set
            {
                _createPrompt = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog box prompts the user for permission 
        /// to save a file for a file that already exists. 
        /// </summary>
        public bool OverwritePrompt
        {
            get
            {
                return _overwritePrompt;
            }

            set
            {
                _overwritePrompt = value;
            }
        }
        #endregion
    }
}
