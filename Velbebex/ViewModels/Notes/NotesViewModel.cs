using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels.Notes
{
    /// <summary>
    /// The text of the notes viewport.
    /// </summary>
    public class NotesViewModel : UtilityViewportViewModelBase
    {
        private string _notes = string.Empty;

        public string Notes
        {
            get => _notes;
            set => SetProperty(ref _notes, value ?? string.Empty);
        }
    }
}
