namespace Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding
{
    /// <summary>
    /// Tab of the utility viewport member that shows SerialDecodingTableViewModel.
    /// </summary>
    public class SerialDecodingTableMemberHeaderViewModel : MemberHeaderViewModel
    {
        public SerialDecodingTableMemberHeaderViewModel(string name, SerialDecodingTableMemberBodyViewModel body) : base(name, body)
        {
        }
    }
}
