namespace Velbebex.ViewModels.Viewports.UtilityViewports.Notes
{
    /// <summary>
    /// Body of the utility viewport member that shows NotesViewModel.
    /// </summary>
    public class NotesMemberBodyViewModel : MemberBodyViewModel
    {
        public NotesMemberBodyViewModel(Velbebex.ViewModels.Notes.NotesViewModel content) : base(content)
        {
        }
    }
}
