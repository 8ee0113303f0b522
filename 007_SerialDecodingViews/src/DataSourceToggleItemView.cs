using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace SerialDecodingViews {
    /// <summary>
    ///     <para>Defines the onscreen Toggle user control with a toggle for opening and closing the Toggle.</para>
    /// </summary>
    /// <seealso cref="AppKit.NSView" />
    public class DataSourceToggleItemView : NSView {
        /// <summary>The view channel toggle view model</summary>
        private readonly DataSourceToggleItemViewModel _viewModel;

        /// <summary>The open button</summary>
        private ThemedButton3 _openButton;

        /// <summary>
        /// Holds the button and its three bindings. Disposing the view detaches them from the view
        /// model, which can outlive this view.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        /// <summary>Initializes a new instance of the <see cref="DataSourceToggleItemView" /> class.</summary>
        /// <param name="viewModel">The view model.</param>
        public DataSourceToggleItemView(DataSourceToggleItemViewModel viewModel) {
            // Must be set before BindProperties, which binds straight to this view model's command
            // and properties.
            _viewModel = viewModel;

            // Set the auto layout
            AutoLayout();

            // Bind the properties
            BindProperties();

            // Refresh the view model
            _viewModel.Invalidate();
        }

        /// <summary>Sets up the auto layout.</summary>
        private void AutoLayout() {
            // Determine if the control is translates autoresizing mask into constraints
            TranslatesAutoresizingMaskIntoConstraints = false;

            // Create the OpenButton
            _openButton = new ThemedButton3 {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IsCompact = true,
                TextPadding = (float)ConstantTable.GetDouble(14),
                TruncatesTail = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle
            };

            // Dispose the OpenButton with the view
            _disposable.Add(_openButton);

            // Layout the OpenButton
            AddSubview(_openButton);

            // Layout the constraints
            AddConstraints(
                           // Constrain top to the view top
                           NSLayoutConstraint.Create(_openButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),

                           // Constrain left to the view left
                           NSLayoutConstraint.Create(_openButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),

                           // Constrain right to the view right
                           NSLayoutConstraint.Create(_openButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),

                           // Constrain bottom to the view bottom
                           NSLayoutConstraint.Create(_openButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),

                           // Constrain the view height to a fixed size
                           NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22));
        }

        /// <summary>Binds the properties.</summary>
        private void BindProperties() {
            // Bind the open button to the toggle command
            _disposable.Add(CommandBindingExtensions.BindCommand(_openButton, _viewModel.Toggle));

            // Bind the open button title updates
            _disposable.Add(_openButton.AttachPropertyUp<string>(_viewModel, () => _openButton.Title, () => _viewModel.Name));

            // Bind the enabled state to the theme
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.Enabled, isOn => SetThemeProperties(isOn)));
        }

        /// <summary>Sets the theme properties.</summary>
        /// <param name="selected">if set to <c>true</c> [selected].</param>
        private void SetThemeProperties(bool selected) {
            // Enabled sources get the selected button and overlay themes. Disabled ones fall back
            // to the plain text and surface themes, so every call sets both properties and no
            // state is left over from the last toggle.
            if (selected) {
                _openButton.BackgroundTheme = ThemeArgs.SelectedButtonTextView;
                _openButton.TextTheme  = ThemeArgs.SelectedButtonOverlayView;
            } else {
                _openButton.BackgroundTheme = ThemeArgs.SelectedTextView;
                _openButton.TextTheme  = ThemeArgs.SelectedSurfaceOverlayEnumView;
            }
        }

        /// <summary>Releases the unmanaged resources used by the <see cref="NSView" />.</summary>
        /// <param name="disposing">
        ///     <see langword="true" /> to release both managed and unmanaged resources;
        ///     <see langword="false" /> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                _disposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
