/*
 * Header for the serial decoding table that hands its view model, null and false to the base.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;

namespace SerialDecodingViews
{
	public class SerialDecodingTableMemberHeaderView : MemberHeaderView
	{
		public SerialDecodingTableMemberHeaderView (SerialDecodingTableMemberHeaderViewModel viewModel)
			: base (viewModel, null, false)
		{
		}
	}
}
