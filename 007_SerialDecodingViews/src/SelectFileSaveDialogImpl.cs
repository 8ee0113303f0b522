using Velbebex.Common.Types.File;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;

namespace SerialDecodingViews
{
    /// <summary>
    /// The save panel that selects where to save in one of the engine's save formats.
    /// </summary>
    public class SelectFileSaveDialogImpl<TFormat> : MacSaveFileDialog2
    {
        public SelectFileSaveDialogImpl(SelectFileSaveDialogViewModel<TFormat> viewModel)
            : base(viewModel)
        {
            FileDialogs.SetSaveOptions(this, SaveFilters.All, null);
        }
    }
}
