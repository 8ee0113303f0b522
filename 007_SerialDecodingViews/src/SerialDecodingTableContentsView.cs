/*
 * Builds a panel that holds a bound table with two bound entries, one choosing all buffers and one
 * choosing the current buffer, and optionally a localized title above the table. The constructor
 * passes selectionModeToggleOn to CreateSelf, which decides where the table's top edge attaches:
 * either below a title made by CreateTitleView or to the panel's own top. Every control and
 * binding created here is added to one CompositeDisposable, which Dispose releases.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace SerialDecodingViews
{
    public class SerialDecodingTableContentsView : NSView
    {
        private readonly CompositeDisposable _disposables = new();
        private readonly SerialDecodingTableContentsViewModel _viewModel;

        public SerialDecodingTableContentsView(SerialDecodingTableContentsViewModel viewModel, bool selectionModeToggleOn)
        {
            _viewModel = viewModel;
            CreateSelf(selectionModeToggleOn);
        }

        private void CreateSelf(bool selectionModeToggleOn)
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            var table = new BoundView<SerialDecodingTableContentsViewModel>(_viewModel, default(BindingMode), 3);
            _disposables.Add(table);

            // The two Bind calls differ only in command, state property, localization key and the
            // order of the three boolean flags (true, true, false here; true, false, true for the
            // current buffer).
            var allBuffersSelection = table.Bind(_viewModel.AllBuffersSelectionCommand, _vm => _vm.ShowAllBuffers, "SerialDecoding.AllBuffers", null, null, null, true, true, false, -1, -1);
            allBuffersSelection.TextAlignment = NSTextAlignment.Center;
            _disposables.Add(allBuffersSelection);

            var currentBufferSelection = table.Bind(_viewModel.CurrentBufferSelectionCommand, _vm => _vm.ShowCurrentBuffer, "SerialDecoding.CurrentBuffer", null, null, null, true, false, true, -1, -1);
            currentBufferSelection.TextAlignment = NSTextAlignment.Center;
            _disposables.Add(currentBufferSelection);
            
            AddSubview(table);

            // The panel is as wide as half of ViewSizes.DefaultSize.Width, so a default width of
            // 800 would give 400. The table's bottom is pinned to the panel's bottom. When the
            // toggle is on, the table's top sits 4 points below the title's bottom; when it is
            // off, the table's top matches the panel's top. CreateTitleView runs while this array
            // is built, so the title is already a subview with its own constraints when this
            // constraint is added.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, (nfloat)(ViewSizes.DefaultSize.Width / 2)),
                NSLayoutConstraint.Create(table, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(table, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    selectionModeToggleOn
                        ? CreateTitleView()
                        : this, selectionModeToggleOn
                        ? NSLayoutAttribute.Bottom
                        : NSLayoutAttribute.Top, 1, selectionModeToggleOn
                        ? 4
                        : 0)
            });
        }

        /// <summary>
        /// Makes a read-only, borderless label pinned to the panel's left, top and right, 20 points
        /// high. It is returned so the caller can anchor the table beneath it.
        /// </summary>
        private NSView CreateTitleView()
        {
            var titleField = new ThemedTextField2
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

            _disposables.Add(titleField);
            // Both the label and its localization binding are tracked, so both are disposed with
            // the panel.
            _disposables.Add(titleField.Localize("SerialDecoding.TableContents"));
            // The label must be a subview before the constraints below can tie it to the panel.
            AddSubview(titleField);

            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(titleField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(titleField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(titleField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(titleField, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 20)
            });

            return titleField;
        }

        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal releases the collected controls and bindings; the base class
            // is disposed in either case.
            if(disposing)
                _disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
