namespace Velbebex.ViewModels.Viewports.UtilityViewports.Notes
{
    /// <summary>
    /// Tab of the utility viewport member that shows NotesViewModel.
    /// </summary>
    public class NotesMemberHeaderViewModel : MemberHeaderViewModel
    {
        public NotesMemberHeaderViewModel(string name, NotesMemberBodyViewModel body) : base(name, body)
        {
        }
    }
}
