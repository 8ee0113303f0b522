namespace Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding
{
    /// <summary>
    /// Body of the utility viewport member that shows SerialDecodingTableViewModel.
    /// </summary>
    public class SerialDecodingTableMemberBodyViewModel : MemberBodyViewModel
    {
        public SerialDecodingTableMemberBodyViewModel(Velbebex.ViewModels.SerialDecoding.Table.SerialDecodingTableViewModel content) : base(content)
        {
        }
    }
}
