/*
 * A packet display format view for graph output that differs from its base only by its
 * localization key.
 */
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace SerialDecodingViews
{
	public class GraphDisplayFormat : PacketDisplayFormatView
	{
		public GraphDisplayFormat(PacketDisplayFormatViewModelBase viewModel) : base(viewModel)
		{
		}

		protected override string LocalizationKey => "SerialDecoding.GraphDisplayFormat";
	}
}
