namespace SerialDecodingViews
{
    using Velbebex.ViewModels.Dialogs.File;

    /// <summary>
    /// Represents a Cocoa implementation of the SelectFileOpenDialog view model.
    /// </summary>
    public class MacSelectOpenFileDialog : MacOpenFileDialog
    {
        /// <summary>
        /// Custom view model for this dialog.
        /// </summary>
        /// <param name="viewModel">The view model supplying directory, filter and selection mode.</param>
        public MacSelectOpenFileDialog(SelectFileOpenDialogViewModel viewModel)
            : base(viewModel)
        {
            // The view model's Directory is used as the initial directory.
            InitialDirectory = viewModel.Directory;

            // Assigning Filter rebuilds the drop-down and selects its first entry, which sets the
            // panel's allowed types.
            Filter = viewModel.Filter;
            Multiselect = viewModel.IsMultiSelect;
        }
    }
}
