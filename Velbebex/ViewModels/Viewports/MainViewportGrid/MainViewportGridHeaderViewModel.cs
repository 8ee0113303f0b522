namespace Velbebex.ViewModels.Viewports.MainViewportGrid
{
    /// <summary>
    /// Tab of the utility viewport member that shows the main viewport grid.
    /// </summary>
    public class MainViewportGridHeaderViewModel : MemberHeaderViewModel
    {
        public MainViewportGridHeaderViewModel(string name, MainViewportGridMemberBodyViewModel body) : base(name, body)
        {
        }
    }
}
