/*
 * Connects the serial decoding table body view model to the shared member body view without extra
 * logic.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;

namespace SerialDecodingViews
{
	public class SerialDecodingTableMemberBodyView : MemberBodyView
	{
		public SerialDecodingTableMemberBodyView (SerialDecodingTableMemberBodyViewModel viewModel)
			: base (viewModel)
		{
		}
	}
}
