/*
 * Header view for the main viewport grid that passes the base null and false and adds nothing
 * else.
 */
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace SerialDecodingViews
{
	public class MainViewportGridHeaderView : MemberHeaderView
	{
		public MainViewportGridHeaderView (MainViewportGridHeaderViewModel viewModel)
			: base (viewModel, null, false)
		{
		}
	}
}
