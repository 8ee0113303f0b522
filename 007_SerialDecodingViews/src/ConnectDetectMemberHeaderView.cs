/*
 * Connect-detect member header that passes the base a fixed key string and true, unlike the other
 * headers here.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect;

namespace SerialDecodingViews
{
	public class ConnectDetectMemberHeaderView : MemberHeaderView
	{
		public ConnectDetectMemberHeaderView (ConnectDetectMemberHeaderViewModel viewModel)
			: base (viewModel, "Viewports.ConnectDetect", true)
		{
		}
	}
}
