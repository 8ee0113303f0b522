using System;
using System.Linq;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.SaveFileProcess
{
    /// <summary>
    /// The file types the engine saves, to choose from; the first is chosen to begin with.
    /// </summary>
    public class FileTypeAutoCompleteListBoxViewModel : AutoCompleteListBoxViewModelBase
    {
        public FileTypeAutoCompleteListBoxViewModel()
        {
            foreach (var type in Enum.GetValues(typeof(GarraRioFileType)).Cast<GarraRioFileType>().Where(t => t != GarraRioFileType.Unknown))
                ItemSource.Add(new AutoCompleteListBoxListItem(type.ToString()));
            SelectedItem = ItemSource.FirstOrDefault();
        }
    }
}
