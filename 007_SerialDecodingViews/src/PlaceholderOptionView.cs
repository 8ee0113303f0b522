/*
 * Shows a placeholder advanced option as an empty view laid out by Auto Layout.
 */
using AppKit;
using Foundation;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace SerialDecodingViews
{
    public class PlaceholderOptionView : AdvancedOptionViewBase
    {
        public PlaceholderOptionView(PlaceholderAdvancedOptionViewModel viewModel) : base(viewModel)
        {
            TranslatesAutoresizingMaskIntoConstraints = false;
        }
    }
}
