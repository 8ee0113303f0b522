/*
 * Builds an options panel with a localized caption above an AutoCompleteButton that is created
 * from SpectrumWindowFunctionOptionViewModel. The constructor stores the view model and then calls
 * CreateView, which creates both subviews and stacks them with Auto Layout. Unlike the bins view,
 * this one adds no bindings of its own and does not call Invalidate; the view model is passed
 * straight to the AutoCompleteButton. The caption, its localization and the button are kept in a
 * CompositeDisposable and released on dispose.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Timebase.Options;

namespace SerialDecodingViews
{
    internal sealed class SpectrumWindowFunctionView : NSView
    {
        public SpectrumWindowFunctionView(SpectrumWindowFunctionOptionViewModel option)
        {
            this.option = option;

            CreateView();
        }

        private void CreateView()
        {
            // Despite its name, this field is only the caption: it is not editable and has no
            // bezel, border or background.
            _combo = new ThemedTextField2
            {
                PlaceholderString = "Window function",
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left
            };

            Disposables.Add(_combo.Localize("Spectrum.WindowFunction"));
            Disposables.Add(_combo);
            AddSubview(_combo);

            // The option view model is passed to the button, which is set to use constraint-based
            // layout like the caption.
            _autoCompleteList = new AutoCompleteButton(option, false, false, false, 150)
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            Disposables.Add(_autoCompleteList);
            AddSubview(_autoCompleteList);

            // The caption's right edge is a less-than-or-equal constraint, so it may be narrower
            // than the view. The button row sits 5 below the caption and is pinned to the bottom.
            // With heights of 19 and 20, the view's height resolves to 19 + 5 + 20 = 44.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(
                    _combo, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Left,
                    1, 0),
                NSLayoutConstraint.Create(
                    _combo, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Top,
                    1, 0),
                NSLayoutConstraint.Create(
                    _combo, NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual,
                    this, NSLayoutAttribute.Right,
                    1, 0),
                NSLayoutConstraint.Create(
                    _combo, NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    1, 19),
                NSLayoutConstraint.Create(
                    _autoCompleteList, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Left,
                    1, 0),
                NSLayoutConstraint.Create(
                    _autoCompleteList, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    _combo, NSLayoutAttribute.Bottom,
                    1, 5),
                NSLayoutConstraint.Create(
                    _autoCompleteList, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Right,
                    1, 0),
                NSLayoutConstraint.Create(
                    _autoCompleteList, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Bottom,
                    1, 0),
                NSLayoutConstraint.Create(
                    _autoCompleteList, NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    1, 20)
            });
        }

        private readonly SpectrumWindowFunctionOptionViewModel option;

        private ThemedTextField2 _combo;
        private AutoCompleteButton _autoCompleteList;

        private readonly CompositeDisposable Disposables = new CompositeDisposable();

        protected override void Dispose(bool disposing)
        {
            // The collected disposables are released only when disposing explicitly; base.Dispose
            // runs in either case.
            if (disposing) Disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
