namespace Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect
{
    /// <summary>
    /// Tab of the utility viewport member that shows ConnectDetectViewModel.
    /// </summary>
    public class ConnectDetectMemberHeaderViewModel : MemberHeaderViewModel
    {
        public ConnectDetectMemberHeaderViewModel(string name, ConnectDetectMemberBodyViewModel body) : base(name, body)
        {
        }
    }
}
