/*
 * Supplies the table variant of the packet display format view, differing from its base only in
 * the localization key it returns.
 */
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;
using AppKit;

namespace SerialDecodingViews
{
	public class TableDisplayFormat : PacketDisplayFormatView
	{
		public TableDisplayFormat(PacketDisplayFormatViewModelBase vm) : base(vm)
		{
		}

		protected override string LocalizationKey => "SerialDecoding.TableDisplayFormat";
	}
}
