/*
 * Shows a single read-only label that fills the view, with its text supplied through a
 * localization key. The constructor builds the layout, binds the localized text, then calls
 * Invalidate on the injected view model. The text field and whatever the localization call
 * registers share one CompositeDisposable, which is released when the view is disposed.
 */
using AppKit;
using System.Reactive.Disposables;

#nullable enable

namespace SerialDecodingViews
{
    public class ProbeRangesView : ResizableView
    {
        private readonly Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.ProbeRangesViewModel _viewModel;
        private readonly System.Reactive.Disposables.CompositeDisposable _disposables;
        /// <summary>
        /// Set in CreateLayout, which the constructor runs first; null! only suppresses the
        /// nullable warning until then.
        /// </summary>
        private ThemedTextField2 _textField = null!;

        [Velbebex.MVVM.IoC.IoCConstructor()]
        public ProbeRangesView(Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.ProbeRangesViewModel viewModel)
        {
            _viewModel = viewModel;
            _disposables = new System.Reactive.Disposables.CompositeDisposable();
            // CreateLayout must run before LocalizeText, because LocalizeText passes _textField,
            // which is null until CreateLayout assigns it.
            CreateLayout();
            LocalizeText();
            _viewModel.Invalidate();
        }

        private void CreateLayout()
        {
            _textField = new ThemedTextField2();
            _textField.Font = AppFonts.SystemFontMedium;
            // Turned off so that only the four constraints below place the field, and autoresizing
            // constraints cannot conflict with them.
            _textField.TranslatesAutoresizingMaskIntoConstraints = false;
            _textField.Enabled = true;
            // Enabled but not editable, so the field displays text without accepting input.
            _textField.Editable = false;
            _textField.Bezeled = false;
            _textField.Bordered = false;
            _textField.DrawsBackground = false;
            _textField.Alignment = AppKit.NSTextAlignment.Left;
            _disposables.Add(_textField);
            AddSubview(_textField);
            // Pins all four edges to this view; the bottom edge has a zero offset.
            AddConstraints(new[]
            {
              AppKit.NSLayoutConstraint.Create(_textField, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, this, AppKit.NSLayoutAttribute.Top, 1, ValueSource.a(2)),
              AppKit.NSLayoutConstraint.Create(_textField, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, this, AppKit.NSLayoutAttribute.Left, 1, ValueSource.a(13)),
              AppKit.NSLayoutConstraint.Create(_textField, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, this, AppKit.NSLayoutAttribute.Right, 1, ValueSource.a(13)),
              AppKit.NSLayoutConstraint.Create(_textField, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, this, AppKit.NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        private void LocalizeText()
        {
            ControlFactory.LocalizeTextField(_textField, @"Probes.RangesComingSoon", _disposables);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Managed resources are released only on explicit disposal, not on the finalizer
                // path.
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
