namespace Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect
{
    /// <summary>
    /// Body of the utility viewport member that shows ConnectDetectViewModel.
    /// </summary>
    public class ConnectDetectMemberBodyViewModel : MemberBodyViewModel
    {
        public ConnectDetectMemberBodyViewModel(Velbebex.ViewModels.ConnectDetect.ConnectDetectViewModel content) : base(content)
        {
        }
    }
}
