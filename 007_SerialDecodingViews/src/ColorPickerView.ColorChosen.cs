using AppKit;

namespace SerialDecodingViews
{
    public partial class ColorPickerView<T>
    {
        /// <summary>
        /// Until a colour is chosen, closing the colour panel restores the colour the menu opened
        /// with; once one is chosen, the panel's closing changes nothing.
        /// </summary>
        void SetColorChosen(bool chosen)
        {
            var panel = NSColorPanel.SharedColorPanel;
            panel.WillClose -= ColorPopoverClosedWithoutSelection;
            if (!chosen)
            {
                panel.WillClose += ColorPopoverClosedWithoutSelection;
            }
        }
    }
}
