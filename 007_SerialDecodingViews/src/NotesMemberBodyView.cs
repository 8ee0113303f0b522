/*
 * Hands the notes body view model to the base body view.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;

namespace SerialDecodingViews
{
  public class NotesMemberBodyView : MemberBodyView
  {
    public NotesMemberBodyView(NotesMemberBodyViewModel viewModel) : base(viewModel)
    {
    }
  }
}
