/*
 * A blank placeholder for an empty insertable item, fixed at 48 points wide in narrow format and
 * 120 otherwise.
 */
using AppKit;

using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

namespace SerialDecodingViews
{
	public class EmptyInsertableItemView : NSView
	{
		public EmptyInsertableItemView(EmptyInsertableItemViewModel viewModel, bool isNarrowCellFormat)
		{
			WidthAnchor.ConstraintEqualToConstant(isNarrowCellFormat ? 48 : 120).Active = true;
		}
	}
}
