/*
 * Base for tools-panel buttons: it forwards the view model, then the icon name, then the label
 * key, the reverse of its own parameter order, to MoreToolsItemBase, and then sets the image above
 * the text in the extra-small system font.
 */
using AppKit;
using Velbebex.MVVM.Cocoa;

namespace SerialDecodingViews
{
    public class ToolsPanelItemView : MoreToolsItemBase
    {
        public ToolsPanelItemView(Velbebex.ViewModels.MoreTools.MoreToolsViewModelBase vm, string localizedtext, string imagename)
            : base(vm, imagename, localizedtext)
        {
            SetUpButton();
        }

        void SetUpButton()
        {
            button.ImagePosition = NSCellImagePosition.ImageAbove;
            button.Font = AppFonts.SystemFontExtraSmall;
        }
    }
}
