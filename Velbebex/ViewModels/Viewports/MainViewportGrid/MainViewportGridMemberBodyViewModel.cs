namespace Velbebex.ViewModels.Viewports.MainViewportGrid
{
    /// <summary>
    /// Body of the utility viewport member that shows the main viewport grid.
    /// </summary>
    public class MainViewportGridMemberBodyViewModel : MemberBodyViewModel
    {
        public MainViewportGridMemberBodyViewModel(MainViewportGridViewModel content) : base(content)
        {
        }
    }
}
