/*
 * Creates the notes header, passing its view model, a text key and true to the base.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;

namespace SerialDecodingViews
{
  public class NotesMemberHeaderView : MemberHeaderView
  {
    public NotesMemberHeaderView(NotesMemberHeaderViewModel viewModel) : base(viewModel, "Viewports.Notes", true)
    {
    }
  }
}
