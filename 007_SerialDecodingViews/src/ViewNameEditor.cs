/*
 * Shows a label above a bordered, single-line text field that edits the name held by a
 * ViewNameViewModel. Typing pushes the text into the model's Name. Changes to Name flow back into
 * the field through a binding. The model's IsValidViewportName picks the border theme of the box
 * around the field. The constructor must build the controls, then lay them out, then bind them,
 * because each step uses what the step before it made. Every control, binding and the event unhook
 * go into one CompositeDisposable, which Dispose releases together.
 */
namespace SerialDecodingViews
{
    using System;
    using System.Collections.Immutable;
    using System.Linq.Expressions;
    using System.Reactive.Disposables;
    using AppKit;
    using CoreGraphics;
    using Velbebex.MVVM.Cocoa;
    using Velbebex.MVVM.Cocoa.Binding;
    using Velbebex.Services.Themes;
    using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;
    using static Velbebex.Services.Themes.ThemeArgs;

    public class ViewNameEditor : NSView
    {
        /// <summary>
        /// Supplies the name text and its validity flag. The constructor calls Invalidate on it
        /// once all bindings are attached.
        /// </summary>
        private readonly ViewNameViewModel _viewNameSource;
        private ThemedTextField2 _viewNameField;
        private ThemedTextField2 _viewNameEditor;
        private ThemedView _viewNameEditorBox;
        private const ThemeArgs ValidNameBackground = TransparentViewportPanelOptionsBorder;
        private const ThemeArgs InvalidNameBackground = TransparentViewportPanelOptionsBorderActive;
        /// <summary>
        /// Backing field for IsNameValid. It starts false.
        /// </summary>
        private bool isHighlighted;
        /// <summary>
        /// Holds the three controls, the localization binding, both view-model bindings and the
        /// callback that unhooks Changed.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public ViewNameEditor(ViewNameViewModel viewNameSource)
        {
            this._viewNameSource = viewNameSource;

            this.Create();
            this.Compose();
            this.Bind();
            this._viewNameSource.Invalidate();
        }

        private void Create()
        {
            this.TranslatesAutoresizingMaskIntoConstraints = false;

            this._viewNameField = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium
            };
            this._viewNameEditorBox = new ThemedView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundTheme = Border,
                BorderTheme = this._viewNameSource.IsValidViewportName ? ValidNameBackground : InvalidNameBackground,
                BorderWidth = 1,
            };
            this._viewNameEditor = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Selectable = true,
                Editable = true,
                TextTheme = TransparentViewportPanelOptionsEditor,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium,
                FocusRingType = NSFocusRingType.None,
                AllowsEditingTextAttributes = false,
                MaximumNumberOfLines = 1,
                UsesSingleLineMode = true,
            };

            // A scrollable cell lets text longer than the field scroll sideways inside its single
            // line.
            this._viewNameEditor.Cell.Scrollable = true;

            this._disposables.Add(this._viewNameField);
            this._disposables.Add(this._viewNameEditorBox);
            this._disposables.Add(this._viewNameEditor);
        }

        private void Compose()
        {
            this._viewNameEditorBox.AddSubview(this._viewNameEditor);
            // The editor is inset 3 points on each side and centred vertically. With a 16-point
            // height inside the 20-point box, that leaves 2 points above and below. It gets 74 of
            // the box's 80 points of width.
            this._viewNameEditorBox.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this._viewNameEditor, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._viewNameEditorBox, NSLayoutAttribute.Left, 1, +3),
                NSLayoutConstraint.Create(this._viewNameEditor, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._viewNameEditorBox, NSLayoutAttribute.Right, 1, -3),
                NSLayoutConstraint.Create(this._viewNameEditor, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this._viewNameEditorBox, NSLayoutAttribute.CenterY, 1, +0),
                NSLayoutConstraint.Create(this._viewNameEditor, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 16)
            });
            this.AddSubview(this._viewNameField);
            this.AddSubview(this._viewNameEditorBox);

            this.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this._viewNameField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, +0),
                NSLayoutConstraint.Create(this._viewNameField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, +0),
                NSLayoutConstraint.Create(this._viewNameField, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, +0),
                NSLayoutConstraint.Create(this._viewNameField, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 3),

                NSLayoutConstraint.Create(this._viewNameEditorBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._viewNameField, NSLayoutAttribute.Bottom, 1, +5),
                NSLayoutConstraint.Create(this._viewNameEditorBox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, +0),
                NSLayoutConstraint.Create(this._viewNameEditorBox, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, +0),
                NSLayoutConstraint.Create(this._viewNameEditorBox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20),
                NSLayoutConstraint.Create(this._viewNameEditorBox, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 80)
            });
        }

        private void Bind()
        {
            this._disposables.Add(this._viewNameField.Localize("Viewports.ViewportName"));

            this._viewNameEditor.Changed += this.OnViewNameChanged;
            // Changed is a plain event, not a disposable binding. Wrapping the unhook in
            // Disposable.Create lets the composite remove the handler along with everything else.
            this._disposables.Add(Disposable.Create(this.OnDispose));
            // When the model's Name changes, OnExternalViewNameChanged receives the new value and
            // copies it into the editor.
            this._disposables.Add(this._viewNameEditor.AttachMethodUp(this._viewNameSource, () => this._viewNameSource.Name, this.OnExternalViewNameChanged));
            // IsNameValid follows IsValidViewportName, so true means a valid name.
            this._disposables.Add(this.AttachPropertyUp(this._viewNameSource, () => this.IsNameValid, () => this._viewNameSource.IsValidViewportName));
        }

        private void OnViewNameChanged(object? sender, EventArgs e)
        {
            // This check and the one in OnExternalViewNameChanged stop an edit from bouncing back.
            // Typing "ab" sets Name to "ab". The Name callback then finds the field already holds
            // "ab" and leaves it untouched.
            if (this._viewNameSource.Name != this._viewNameEditor.StringValue)
                this._viewNameSource.Name = this._viewNameEditor.StringValue;
        }

        private void OnExternalViewNameChanged(string? value)
        {
            // A null Name is shown as an empty field, so comparing with StringValue never compares
            // against null.
            value ??= "";
            if (this._viewNameEditor.StringValue != value)
                this._viewNameEditor.StringValue = value;
        }

        private bool IsNameValid
        {
            get => this.isHighlighted;
            set
            {
                // Skips reassigning the border theme when validity has not changed.
                if (this.isHighlighted == value)
                    return;
                this.isHighlighted = value;
                this._viewNameEditorBox.BorderTheme = this.isHighlighted ? ValidNameBackground : InvalidNameBackground;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Managed objects are released only on the disposing path. A finalizer call with false
            // leaves the composite alone.
            if (disposing)
                this._disposables.Dispose();
            base.Dispose(disposing);
        }

        private void OnDispose()
        {
            this._viewNameEditor.Changed -= this.OnViewNameChanged;
        }
    }
}
