using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// A dialog that selects files of the given filter; the chosen files are taken by the given
    /// action.
    /// </summary>
    public class SelectFileOpenDialogViewModel : FileActionDialogViewModel
    {
        public SelectFileOpenDialogViewModel(Func<string, bool> select, string directory, string filter, bool isMultiSelect)
            : base(select)
        {
            Directory = directory;
            Filter = filter;
            IsMultiSelect = isMultiSelect;
        }

        public string Directory { get; }

        public string Filter { get; }

        public bool IsMultiSelect { get; }
    }
}
