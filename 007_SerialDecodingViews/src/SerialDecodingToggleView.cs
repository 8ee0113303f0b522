namespace SerialDecodingViews {
    using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

    /// <summary>
    ///     <para>Defines the Serial Decoding Toggle user control with a toggle for opening and closing the Toggle.</para>
    /// </summary>
    /// <seealso cref="AppKit.NSView" />
    public class SerialDecodingToggleView : DataSourceToggleBaseView {
        /// <summary>Initializes a new instance of the <see cref="SerialDecodingToggleView" /> class.</summary>
        /// <param name="viewModel">The view model.</param>
        public SerialDecodingToggleView(SerialDecodingToggleViewModel viewModel) : base(viewModel, "Viewports.SerialDecodingToggle", 1) {}
    }
}
