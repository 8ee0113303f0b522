/*
 * Connects the main viewport grid body view model to the shared member body view unchanged.
 */
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace SerialDecodingViews
{
	public class MainViewportGridMemberBodyView : MemberBodyView
	{
		public MainViewportGridMemberBodyView (MainViewportGridMemberBodyViewModel viewModel)
			: base (viewModel)
		{
		}
	}
}
