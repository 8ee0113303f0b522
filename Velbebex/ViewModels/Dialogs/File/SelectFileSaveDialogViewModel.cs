using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// A dialog that selects where to save in one of the engine's save formats; the path chosen
    /// is taken by the given action.
    /// </summary>
    public class SelectFileSaveDialogViewModel<TFormat> : FileActionDialogViewModel
    {
        public SelectFileSaveDialogViewModel(Func<string, bool> select)
            : base(select)
        {
        }
    }
}
