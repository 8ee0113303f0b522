/*
 * Presents a FileTypeAutoCompleteListBoxViewModel through the AutoCompleteButton base, adding
 * nothing beyond the constructor arguments it forwards.
 */
using Velbebex.ViewModels.Controls;
using Velbebex.ViewModels.SaveFileProcess;

namespace SerialDecodingViews
{
    public class FileTypeAutoCompleteListBox : AutoCompleteButton
    {
        public FileTypeAutoCompleteListBox(FileTypeAutoCompleteListBoxViewModel vm) : base(vm, false, false, false, ConstantTable.a(95))
        {

        }
    }
}
