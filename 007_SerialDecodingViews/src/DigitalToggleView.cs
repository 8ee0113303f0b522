using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace SerialDecodingViews {
    /// <summary>
    ///     <para>Defines the Digital Toggle user control with a toggle for opening and closing the Toggle.</para>
    /// </summary>
    /// <seealso cref="AppKit.NSView" />
    public class DigitalToggleView : DataSourceToggleBaseView {
        /// <summary>Initializes a new instance of the <see cref="DigitalToggleView" /> class.</summary>
        /// <param name="viewModel">The view model.</param>
        public DigitalToggleView(DigitalToggleViewModel viewModel) : base(viewModel, "Viewports.DigitalToggle", 3) {}
    }
}
