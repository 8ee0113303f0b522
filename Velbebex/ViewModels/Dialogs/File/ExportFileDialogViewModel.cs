using System;
using Velbebex.Common.Types.File;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// The export dialog: the chosen path is exported to by the given action.
    /// </summary>
    public class ExportFileDialogViewModel : FileActionDialogViewModel
    {
        public ExportFileDialogViewModel(Func<string, bool> export, SaveFilters filter, string initialDirectory)
            : base(export)
        {
            Filter = filter;
            InitialDirectory = initialDirectory;
        }

        public SaveFilters Filter { get; }
    }
}
