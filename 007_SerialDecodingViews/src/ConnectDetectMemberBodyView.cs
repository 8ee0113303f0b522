/*
 * Binds the shared member body view to a connect-detect view model and adds no behaviour of its
 * own.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect;

namespace SerialDecodingViews
{
	public class ConnectDetectMemberBodyView : MemberBodyView
	{
		public ConnectDetectMemberBodyView (ConnectDetectMemberBodyViewModel viewModel)
			: base (viewModel)
		{
		}
	}
}
