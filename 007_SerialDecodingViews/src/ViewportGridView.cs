using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace SerialDecodingViews
{
	/// <summary>
	/// The main viewport grid: its scope views laid out by their splitters, as any viewport grid.
	/// </summary>
	public class ViewportGridView : ViewportGridView2
	{
		public ViewportGridView (MainViewportGridViewModel viewModel)
			: base (viewModel)
		{
		}
	}
}
