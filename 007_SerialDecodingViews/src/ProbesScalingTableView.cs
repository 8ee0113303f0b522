/*
 * Builds a two-column, editable table for a probe scaling view model: a header row with input and
 * output exponent steppers, and below it a scrollable stack with one row per entry in the view
 * model's TableItems. CreateViewHierarchy builds the header and scroll container once. After that,
 * every change to TableItems runs RebuildTable, which tears down all row views, creates them again
 * in collection order and recomputes the overall width. Each row's input and output text fields
 * write edits back to their row view model and show a pencil icon while focused. The row is
 * located from the field's position in the view tree. Disposables are split into _d_cell, which
 * lives as long as the view, and _d_table, which is cleared on every rebuild.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public partial class ProbesScalingTableView : ResizableView
    {
        #region instance fields
        /// <summary>
        /// Source of the exponents, the TableItems row collection, the validity flags and the
        /// commands that every binding in this view uses.
        /// </summary>
        private readonly ProbesScalingTableViewModel _vm;
        /// <summary>
        /// Holds subscriptions and views that are built once: header fields, steppers, scroll
        /// container and the TableItems change handler. It is disposed only in Dispose.
        /// </summary>
        private readonly CompositeDisposable _d_cell;
        /// <summary>
        /// Holds every per-row view, binding and event unsubscription.
        /// RemoveArrangedRowCellsFromStackView clears it before each rebuild, so nothing from an
        /// old row outlives it.
        /// </summary>
        private readonly CompositeDisposable _d_table;
        private readonly nfloat _cellHeight;
        /// <summary>
        /// Used both as the width of the delete column and as the width of the delete icon image,
        /// which keeps the two in step.
        /// </summary>
        private readonly nfloat _decreaseWidth;
        private readonly nfloat _decreaseHeight;
        private readonly nfloat _scrollerWidth;
        /// <summary>
        /// Side length of the square pencil icon. The entry field's height is this value plus 1.
        /// </summary>
        private readonly nfloat _pencilHeight;
        /// <summary>
        /// Width of each of the two value columns. UpdateSizeConstraints and RowCell both build
        /// their widths from it.
        /// </summary>
        private readonly nfloat _cellWidth;
        private readonly nfloat _exponentWidth;

        /// <summary>
        /// Kept as a field so UpdateSizeConstraints can re-pin it whenever the width changes.
        /// </summary>
        private NSView _headerView;
        private NSView _tableScrollView;
        /// <summary>
        /// Holds one row container per TableItems entry, in the same order. FindProbeRowFromSubview
        /// maps a row back to its view model by this position.
        /// </summary>
        private NSStackView _tableStackView;
        #endregion

        #region methods
        /// <summary>
        /// The header and scroll container must both be assigned before UpdateSizeConstraints runs,
        /// because it constrains both fields.
        /// </summary>
        private void CreateViewHierarchy()
        {
            _headerView = HeaderView();
            AddSubview(_headerView);
            _tableScrollView = TableScrollContainer();
            AddSubview(_tableScrollView);
            UpdateSizeConstraints();
        }
        /// <summary>
        /// Lays out, left to right: input label, input stepper, output label, output stepper, all
        /// in a strip 22 points high.
        /// </summary>
        private NSView HeaderView()
        {
            var headerV = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };

            var inputLabel = ReadOnlyField();
            var outputLabel = ReadOnlyField();
            var inputField = ReadOnlyField();
            var outputField = ReadOnlyField();
            // The value fields are never added to headerV directly. ExponentStepper places each
            // one inside the stepper's own container.
            var inputStepper = ExponentStepper(inputField);
            var exponentCell = ExponentStepper(outputField);

            _d_cell.Add(inputLabel.Localize("Probes.Inputs"));
            _d_cell.Add(outputLabel.Localize("Probes.Outputs"));
            // Pushes the view model's exponent text into the read-only field, so the field only
            // displays what the stepper commands produce.
            _d_cell.Add(_vm.AttachMethodUp(() => _vm.InputExponent, _ =>
            {
                inputField.StringValue = _;
            }));
            _d_cell.Add(_vm.AttachMethodUp(() => _vm.OutputExponent, _ =>
            {
                outputField.StringValue = _;
            }));
            // On both steppers the right button raises the exponent and the left button lowers it.
            _d_cell.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(inputStepper.RightButton, _vm.IncreaseInputExponent));
            _d_cell.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(inputStepper.LeftButton, _vm.DecreaseInputExponent));
            _d_cell.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(exponentCell.RightButton, _vm.IncreaseOutputExponent));
            _d_cell.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(exponentCell.LeftButton, _vm.DecreaseOutputExponent));
            // Only the output stepper can be disabled by the view model. The input stepper has no
            // such binding.
            _d_cell.Add(_vm.AttachMethodUp(() => _vm.OutputExponentEnabled, _ =>
            {
                exponentCell.IsEnabled = _;
            }));

            headerV.AddSubview(inputLabel);
            headerV.AddSubview(inputStepper);
            headerV.AddSubview(outputLabel);
            headerV.AddSubview(exponentCell);

            // The labels take their vertical position from their steppers, and the steppers set
            // the header's top and bottom. Each element is placed after the previous one, so the
            // row's width comes from the labels plus two steppers of _exponentWidth.
            headerV.AddConstraints(new[] {
                NSLayoutConstraint.Create(inputLabel, NSLayoutAttribute.CenterY,      NSLayoutRelation.Equal, inputStepper, NSLayoutAttribute.CenterY,  1, 0),
                NSLayoutConstraint.Create(inputLabel, NSLayoutAttribute.Left,         NSLayoutRelation.Equal, headerV, NSLayoutAttribute.Left,          1, 12),
                NSLayoutConstraint.Create(inputStepper, NSLayoutAttribute.Top,        NSLayoutRelation.Equal, headerV, NSLayoutAttribute.Top,           1, 0),
                NSLayoutConstraint.Create(inputStepper, NSLayoutAttribute.Left,       NSLayoutRelation.Equal, inputLabel, NSLayoutAttribute.Right,      1, 0),
                NSLayoutConstraint.Create(inputStepper, NSLayoutAttribute.Bottom,     NSLayoutRelation.Equal, headerV, NSLayoutAttribute.Bottom,        1, 0),
                NSLayoutConstraint.Create(inputStepper, NSLayoutAttribute.Width,      NSLayoutRelation.Equal, 1, _exponentWidth),
                NSLayoutConstraint.Create(outputLabel, NSLayoutAttribute.CenterY,     NSLayoutRelation.Equal, exponentCell, NSLayoutAttribute.CenterY,  1, 0),
                NSLayoutConstraint.Create(outputLabel, NSLayoutAttribute.Left,        NSLayoutRelation.Equal, inputStepper, NSLayoutAttribute.Right,    1, ConstantTable.a(21)),
                NSLayoutConstraint.Create(exponentCell, NSLayoutAttribute.Top,        NSLayoutRelation.Equal, headerV, NSLayoutAttribute.Top,           1, 0),
                NSLayoutConstraint.Create(exponentCell, NSLayoutAttribute.Bottom,     NSLayoutRelation.Equal, headerV, NSLayoutAttribute.Bottom,        1, 0),
                NSLayoutConstraint.Create(exponentCell, NSLayoutAttribute.Left,       NSLayoutRelation.Equal, outputLabel, NSLayoutAttribute.Right,     1, 0),
                NSLayoutConstraint.Create(exponentCell, NSLayoutAttribute.Width,      NSLayoutRelation.Equal, 1, _exponentWidth),
                NSLayoutConstraint.Create(headerV, NSLayoutAttribute.Height,          NSLayoutRelation.Equal, 1, 22)
            });

            return headerV;
        }
        /// <summary>
        /// Centers the given field in a plain container and wraps it in a ScrollButtons with
        /// 12-point buttons. The caller then binds those buttons to commands.
        /// </summary>
        private ScrollButtons ExponentStepper(NSView exponentField)
        {
            var container = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            container.AddSubview(exponentField);
            container.AddConstraints(new[] {
                NSLayoutConstraint.Create(exponentField, NSLayoutAttribute.CenterX,   NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterX,     1, 0),
                NSLayoutConstraint.Create(exponentField, NSLayoutAttribute.CenterY,   NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterY,     1, 0)
            });

            var stepper = new ScrollButtons(container, true)
            {
                ButtonWidth = 12,
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            _d_cell.Add(stepper);
            stepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            stepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            return stepper;
        }
        /// <summary>
        /// Creates a centered, non-editable, borderless label-style field and registers it for
        /// disposal with the view.
        /// </summary>
        private ThemedTextField2 ReadOnlyField()
        {
            var field = new ThemedTextField2()
            {
                Enabled                                   = true,
                Editable                                  = false,
                Bezeled                                   = false,
                Bordered                                  = false,
                DrawsBackground                           = false,
                Alignment                                 = NSTextAlignment.Center,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font                                      = AppFonts.SystemFont
            };
            _d_cell.Add(field);
            return field;
        }
        /// <summary>
        /// Builds the bordered stack that holds the rows and embeds it as the document view of a
        /// vertical-only scroll view. It also connects collection changes to RebuildTable.
        /// </summary>
        private NSView TableScrollContainer()
        {
            _tableStackView = new NSStackView() { TranslatesAutoresizingMaskIntoConstraints = false, Orientation = NSUserInterfaceLayoutOrientation.Vertical, Spacing = 0 };
            ((INotifyCollectionChanged) _vm.TableItems).CollectionChanged += RebuildTable;
            // The handler is removed through _d_cell when the view is disposed. The explicit cast
            // above throws InvalidCastException if TableItems does not implement
            // INotifyCollectionChanged.
            _d_cell.Add(Disposable.Create(() =>
            {
                ((INotifyCollectionChanged) _vm.TableItems).CollectionChanged -= RebuildTable;
            }));

            var rowStack = new BorderView(BorderEdges.All);
            _d_cell.Add(rowStack);
            _d_cell.Add(rowStack.AttachMethodUp(_vm, () => _vm.IsTableValid, _ =>
            {
                // The whole table's background follows IsTableValid: the inactive control fill
                // when valid, and the inactive cell background otherwise.
                rowStack.Theme = _ ? ThemeArgs.ColourInactiveControlFill : ThemeArgs.ColourInactiveTableCellBackground;
            }));
            rowStack.AddSubview(_tableStackView);
            // Pinning the stack to all four edges lets the border view grow with the rows, which
            // is what lets the scroll view scroll.
            rowStack.AddConstraints(new[] {
                NSLayoutConstraint.Create(_tableStackView, NSLayoutAttribute.Top,     NSLayoutRelation.Equal, rowStack, NSLayoutAttribute.Top,      1, 0),
                NSLayoutConstraint.Create(_tableStackView, NSLayoutAttribute.Left,    NSLayoutRelation.Equal, rowStack, NSLayoutAttribute.Left,     1, 0),
                NSLayoutConstraint.Create(_tableStackView, NSLayoutAttribute.Right,   NSLayoutRelation.Equal, rowStack, NSLayoutAttribute.Right,    1, 0),
                NSLayoutConstraint.Create(_tableStackView, NSLayoutAttribute.Bottom,  NSLayoutRelation.Equal, rowStack, NSLayoutAttribute.Bottom,   1, 0)
            });

            var scroller = new ThemedScrollView
                {
                    TranslatesAutoresizingMaskIntoConstraints = false,
                    Theme                                     = ThemeArgs.ColourWindowBackground,
                    HasVerticalScroller                       = true,
                    HasHorizontalScroller                     = false,
                    AutohidesScrollers                        = true,
                    DocumentView                              = rowStack
                };
            _d_cell.Add(scroller);
            // Fills the rows for the items already present. RebuildTable only runs for later
            // collection changes.
            UpdateTable();
            return scroller;
        }
        /// <summary>
        /// Works out the shared width of the header and table. For example, with 13 rows both
        /// extras apply: 2×_cellWidth + 2 + _decreaseWidth + _scrollerWidth. With a single row the
        /// width is just 2×_cellWidth + 2.
        /// </summary>
        private void UpdateSizeConstraints()
        {
            // These thresholds must match RowCell's deleteWidth test (more than one item).
            // Otherwise the rows and the container disagree on width.
            var hasDeleteColumn = _vm.TableItems.Count > 1;
            var hasScroller = _vm.TableItems.Count > 12;
            nfloat width = _cellWidth * 2 + 2;
            if (hasDeleteColumn)
                width += _decreaseWidth;
            if (hasScroller)
                width += _scrollerWidth;

            // Removes every constraint owned by this view, not only the ones added below, so any
            // other constraint placed on this view is lost each time this runs.
            RemoveConstraints(Constraints);
            AddConstraints(new[] {
                NSLayoutConstraint.Create(_headerView, NSLayoutAttribute.Top,          NSLayoutRelation.Equal, this, NSLayoutAttribute.Top,             1, 0),
                NSLayoutConstraint.Create(_headerView, NSLayoutAttribute.CenterX,      NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX,         1, 0),
                NSLayoutConstraint.Create(_headerView, NSLayoutAttribute.Width,        NSLayoutRelation.Equal, 1, width),
                NSLayoutConstraint.Create(_tableScrollView, NSLayoutAttribute.Top,     NSLayoutRelation.Equal, _headerView, NSLayoutAttribute.Bottom,   1, 5),
                NSLayoutConstraint.Create(_tableScrollView, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX,         1, 0),
                NSLayoutConstraint.Create(_tableScrollView, NSLayoutAttribute.Width,   NSLayoutRelation.Equal, 1, width),
                NSLayoutConstraint.Create(_tableScrollView, NSLayoutAttribute.Bottom,  NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom,          1, 0)
            });
        }
        /// <summary>
        /// Rebuilds the rows first and then resizes, because the row count decides both the delete
        /// column and the scroller width.
        /// </summary>
        private void RebuildTable(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateTable();
            UpdateSizeConstraints();
        }
        /// <summary>
        /// Throws away all existing rows and their bindings, then creates one row per item in
        /// collection order and focuses the last row's last text field.
        /// </summary>
        private void UpdateTable()
        {
            RemoveArrangedRowCellsFromStackView();
            //Add the table rows
            foreach (var probeRow in _vm.TableItems)
            {
                var rowCell = RowCell(probeRow);
                _tableStackView.AddArrangedSubview(rowCell);
            }
            MakeLastTableItemFirstResponder();
        }
        /// <summary>
        /// Builds one row: [1pt][input column][output column][1pt][delete column]. Summed, this is
        /// 2×_cellWidth + 2 + deleteWidth, which matches the width UpdateSizeConstraints computes
        /// before the scroller.
        /// </summary>
        private NSView RowCell(ProbeScalingTableRowViewModel probeRow)
        {
            var rowContent = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };

            var inputBorder = new BorderView(BorderEdges.None);
            _d_table.Add(inputBorder);
            // The column content is inset 1 point on every side inside its border view.
            var inputsColumn = InputsRow(probeRow);
            inputBorder.AddSubview(inputsColumn);
            inputBorder.AddConstraints(new[]
            {
                    NSLayoutConstraint.Create(inputsColumn, NSLayoutAttribute.Left,     NSLayoutRelation.Equal, inputBorder, NSLayoutAttribute.Left,    1, 1),
                    NSLayoutConstraint.Create(inputsColumn, NSLayoutAttribute.Top,      NSLayoutRelation.Equal, inputBorder, NSLayoutAttribute.Top,     1, 1),
                    NSLayoutConstraint.Create(inputsColumn, NSLayoutAttribute.Right,    NSLayoutRelation.Equal, inputBorder, NSLayoutAttribute.Right,   1, -1),
                    NSLayoutConstraint.Create(inputsColumn, NSLayoutAttribute.Bottom,   NSLayoutRelation.Equal, inputBorder, NSLayoutAttribute.Bottom,  1, -1)
            });

            var outputBorder = new BorderView(BorderEdges.Left);
            _d_table.Add(outputBorder);
            // The output side is inset 2 points on the left, clear of that border view's left edge
            // line, and 2 points at the bottom.
            var outputsColumn = OutputsRow(probeRow);
            outputBorder.AddSubview(outputsColumn);
            outputBorder.AddConstraints(new[]
            {
                    NSLayoutConstraint.Create(outputsColumn, NSLayoutAttribute.Left,    NSLayoutRelation.Equal, outputBorder, NSLayoutAttribute.Left,   1, 2),
                    NSLayoutConstraint.Create(outputsColumn, NSLayoutAttribute.Top,     NSLayoutRelation.Equal, outputBorder, NSLayoutAttribute.Top,    1, 1),
                    NSLayoutConstraint.Create(outputsColumn, NSLayoutAttribute.Right,   NSLayoutRelation.Equal, outputBorder, NSLayoutAttribute.Right,  1, -1),
                    NSLayoutConstraint.Create(outputsColumn, NSLayoutAttribute.Bottom,  NSLayoutRelation.Equal, outputBorder, NSLayoutAttribute.Bottom, 1, -2)
            });

            var deleteRowColumn = DeleteRowButton(probeRow);

            rowContent.AddSubview(inputBorder);
            rowContent.AddSubview(outputBorder);
            rowContent.AddSubview(deleteRowColumn);

            // With only one item the delete column collapses to zero width, so no delete space
            // appears for a lone row.
            var deleteWidth = _vm.TableItems.Count > 1 ? _decreaseWidth : 0;

            rowContent.AddConstraints(new[]
            {
                    NSLayoutConstraint.Create(inputBorder, NSLayoutAttribute.Top,       NSLayoutRelation.Equal, rowContent, NSLayoutAttribute.Top,      1, 1),
                    NSLayoutConstraint.Create(inputBorder, NSLayoutAttribute.Left,      NSLayoutRelation.Equal, rowContent, NSLayoutAttribute.Left,     1, 1),
                    NSLayoutConstraint.Create(inputBorder, NSLayoutAttribute.Bottom,    NSLayoutRelation.Equal, rowContent, NSLayoutAttribute.Bottom,   1, -1),
                    NSLayoutConstraint.Create(inputBorder, NSLayoutAttribute.Width,     NSLayoutRelation.Equal, 1, _cellWidth),
                    NSLayoutConstraint.Create(outputBorder, NSLayoutAttribute.Top,      NSLayoutRelation.Equal, rowContent, NSLayoutAttribute.Top,      1, 1),
                    NSLayoutConstraint.Create(outputBorder, NSLayoutAttribute.Left,     NSLayoutRelation.Equal, inputBorder, NSLayoutAttribute.Right,   1, 0),
                    NSLayoutConstraint.Create(outputBorder, NSLayoutAttribute.Bottom,   NSLayoutRelation.Equal, rowContent, NSLayoutAttribute.Bottom,   1, 0),
                    NSLayoutConstraint.Create(outputBorder, NSLayoutAttribute.Width,    NSLayoutRelation.Equal, 1, _cellWidth),
                    NSLayoutConstraint.Create(deleteRowColumn, NSLayoutAttribute.Top,   NSLayoutRelation.Equal, rowContent, NSLayoutAttribute.Top,      1, 1),
                    NSLayoutConstraint.Create(deleteRowColumn, NSLayoutAttribute.Left,  NSLayoutRelation.Equal, outputBorder, NSLayoutAttribute.Right,  1, 1),
                    NSLayoutConstraint.Create(deleteRowColumn, NSLayoutAttribute.Right, NSLayoutRelation.Equal, rowContent, NSLayoutAttribute.Right,    1, 0),
                    NSLayoutConstraint.Create(deleteRowColumn, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, rowContent, NSLayoutAttribute.Bottom,  1, 0),
                    NSLayoutConstraint.Create(deleteRowColumn, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, deleteWidth),
                    NSLayoutConstraint.Create(rowContent, NSLayoutAttribute.Height,     NSLayoutRelation.Equal, 1, _cellHeight)
            });

            // Every row except the first gets a top border, so rows are separated without doubling
            // the outer border at the top. Because IndexOf is used, the cost grows with the row
            // count for each row built.
            var rowContainer = new BorderView(_vm.TableItems.IndexOf(probeRow) == 0 ? BorderEdges.None : BorderEdges.Top);
            _d_table.Add(rowContainer);
            rowContainer.AddSubview(rowContent);
            rowContainer.AddConstraints(new[]
            {
                    NSLayoutConstraint.Create(rowContent, NSLayoutAttribute.Left,       NSLayoutRelation.Equal, rowContainer, NSLayoutAttribute.Left,   1, 0),
                    NSLayoutConstraint.Create(rowContent, NSLayoutAttribute.Top,        NSLayoutRelation.Equal, rowContainer, NSLayoutAttribute.Top,    1, 0),
                    NSLayoutConstraint.Create(rowContent, NSLayoutAttribute.Right,      NSLayoutRelation.Equal, rowContainer, NSLayoutAttribute.Right,  1, 0),
                    NSLayoutConstraint.Create(rowContent, NSLayoutAttribute.Bottom,     NSLayoutRelation.Equal, rowContainer, NSLayoutAttribute.Bottom, 1, 0)
            });

            return rowContainer;
        }
        /// <summary>
        /// Wraps the row's input entry field and its pencil icon in a bordered themed view. Its
        /// border turns to the invalid colour when IsInputValid is false.
        /// </summary>
        private NSView InputsRow(ProbeScalingTableRowViewModel probeRow)
        {
            var pencilContainer = new ThemedView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundTheme                                 = ThemeArgs.ColourControlBorder,
                BorderTheme                                  = ThemeArgs.ColourControlBackground,
                BorderWidth                                    = 1
            };
            _d_table.Add(pencilContainer);

            var valueField = EntryCell(probeRow);
            var pencil = PencilImageView();

            pencilContainer.AddSubview(valueField);
            pencilContainer.AddSubview(pencil);

            pencilContainer.AddConstraints(EntryConstraints(pencilContainer, valueField, pencil));

            // Keeps the field's text in step with InputValue when the view model changes it.
            // InputCellChanged handles the opposite direction.
            _d_table.Add(valueField.AttachMethodUp(probeRow, () => probeRow.InputValue, _ =>
            {
                valueField.StringValue = _;
            }));
            _d_table.Add(pencilContainer.AttachMethodUp(probeRow, () => probeRow.IsInputValid, _ =>
            {
                pencilContainer.BorderTheme = _ ? ThemeArgs.ColourControlBackground : ThemeArgs.ColourInvalidControlBackground;
            }));

            return pencilContainer;
        }
        /// <summary>
        /// The same as InputsRow, but passes false to EntryCell so the field reads and writes
        /// OutputValue and follows IsOutputValid.
        /// </summary>
        private NSView OutputsRow(ProbeScalingTableRowViewModel probeRow)
        {
            var outputContainer = new ThemedView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundTheme                                 = ThemeArgs.ColourControlBorder,
                BorderTheme                                  = ThemeArgs.ColourControlBackground,
                BorderWidth                                    = 1
            };
            _d_table.Add(outputContainer);

            var outputField = EntryCell(probeRow, false);
            var pencilImageView = PencilImageView();

            outputContainer.AddSubview(outputField);
            outputContainer.AddSubview(pencilImageView);

            outputContainer.AddConstraints(EntryConstraints(outputContainer, outputField, pencilImageView));

            _d_table.Add(outputField.AttachMethodUp(probeRow, () => probeRow.OutputValue, _ =>
            {
                outputField.StringValue = _;
            }));
            _d_table.Add(outputContainer.AttachMethodUp(probeRow, () => probeRow.IsOutputValid, _ =>
            {
                outputContainer.BorderTheme = _ ? ThemeArgs.ColourControlBackground : ThemeArgs.ColourInvalidControlBackground;
            }));

            return outputContainer;
        }
        /// <summary>
        /// The pencil sits 3 points from the container's left and is vertically centered. The entry
        /// field is centered in both directions, so the icon sits beside the text rather than
        /// pushing it.
        /// </summary>
        private NSLayoutConstraint[] EntryConstraints(NSView container, NSView entry, NSView pencil)
        {
            return new[] {
                NSLayoutConstraint.Create(pencil, NSLayoutAttribute.Left,       NSLayoutRelation.Equal, container, NSLayoutAttribute.Left,    1, 3),
                NSLayoutConstraint.Create(pencil, NSLayoutAttribute.CenterY,    NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(pencil, NSLayoutAttribute.Height,     NSLayoutRelation.Equal, 1, _pencilHeight),
                NSLayoutConstraint.Create(pencil, NSLayoutAttribute.Width,      NSLayoutRelation.Equal, 1, _pencilHeight),
                NSLayoutConstraint.Create(entry, NSLayoutAttribute.CenterX,     NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(entry, NSLayoutAttribute.CenterY,     NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(entry, NSLayoutAttribute.Height,      NSLayoutRelation.Equal, 1, _pencilHeight + 1),
                NSLayoutConstraint.Create(entry, NSLayoutAttribute.Width,       NSLayoutRelation.Equal, 1, ConstantTable.a(219))
            };
        }
        /// <summary>
        /// Builds the delete column: a left-bordered view filled by an icon button that runs the
        /// row's DeleteRow command.
        /// </summary>
        private NSView DeleteRowButton(ProbeScalingTableRowViewModel probeRow)
        {
            var deleteStack = new BorderView(BorderEdges.Left);
            _d_table.Add(deleteStack);

            var button = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IconName = "IconsImages.ManageOptions_Delete_alpha_216x136",
                ImageSize = new CGSize(_decreaseWidth, _decreaseHeight),
                BorderWidth = 0,
                BackgroundTheme = ThemeArgs.ColourControlBackground
            };
            _d_table.Add(button);
            _d_table.Add(CommandBindingExtensions.BindCommand<ThemedButton3>(button, probeRow.DeleteRow));

            deleteStack.AddSubview(button);

            deleteStack.AddConstraints(new[] {
                    NSLayoutConstraint.Create(button, NSLayoutAttribute.Top,        NSLayoutRelation.Equal, deleteStack, NSLayoutAttribute.Top,     1, 0),
                    NSLayoutConstraint.Create(button, NSLayoutAttribute.Left,       NSLayoutRelation.Equal, deleteStack, NSLayoutAttribute.Left,    1, 0),
                    NSLayoutConstraint.Create(button, NSLayoutAttribute.Right,      NSLayoutRelation.Equal, deleteStack, NSLayoutAttribute.Right,   1, 0),
                    NSLayoutConstraint.Create(button, NSLayoutAttribute.Bottom,     NSLayoutRelation.Equal, deleteStack, NSLayoutAttribute.Bottom,  1, 0),
            });

            _d_table.Add(button.AttachMethodUp(probeRow, () => probeRow.IsNotLastRow, _ =>
            {
                bool removeRow = _;
                // For a row with IsNotLastRow true, the button shows with a left border. For the
                // row where it is false, the button hides but the left border stays if there is
                // more than one item. For a lone row, both the button and the border go.
                bool showingDeleteButton = removeRow ? true : (_vm.TableItems.Count > 1 ? true : false);
                deleteStack.BorderEdges = showingDeleteButton ? BorderEdges.Left : BorderEdges.None;
                button.Hidden = !(removeRow ? true : false);
            }));

            // Runs only for the row whose IsNotLastRow is false, and only after the binding above
            // is attached.
            if (!probeRow.IsNotLastRow) probeRow.Invalidate();

            return deleteStack;
        }
        /// <summary>
        /// The icon's pixel size comes from _pencilHeight cast to int, which drops any fractional
        /// part. The icon starts hidden and is shown only while its field has focus.
        /// </summary>
        private CachedIconImage PencilImageView()
        {
            var pencil = new CachedIconImage("Probes.ScalingTablePencil", (int)_pencilHeight, (int)_pencilHeight)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Hidden                                    = true
            };
            _d_table.Add(pencil);
            return pencil;
        }
        /// <summary>
        /// Creates the editable single-line field for either the input or the output value, seeded
        /// from the current model value. It wires the change, focus, end-editing and key handlers.
        /// </summary>
        private ThemedTextField2 EntryCell(ProbeScalingTableRowViewModel probeRow, bool inputCell = true)
        {
            var entry = new ThemedTextField2()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Editable                                  = true,
                Selectable                                = true,
                TextTheme                                 = ThemeArgs.ColourPrimaryText,
                DrawsBackground                           = false,
                Alignment                                 = NSTextAlignment.Center,
                Font                                      = AppFonts.SystemFont,
                FocusRingType                             = NSFocusRingType.None,
                AllowsEditingTextAttributes               = false,
                MaximumNumberOfLines                      = 1,
                UsesSingleLineMode                        = true,
                StringValue                               = inputCell ? probeRow.InputValue : probeRow.OutputValue
            };
            // Lets text longer than the field scroll within the single line.
            entry.Cell.Scrollable = true;
            _d_table.Add(entry);

            // The choice of handler decides which row property the edits are written to.
            if (inputCell)
                entry.Changed += InputCellChanged;
            else
                entry.Changed += OutputCellChanged;
            entry.FocusReceived += ShowPencilImageForItem;
            entry.EditingEnded += HidePencilImageForItem;
            entry.KeyReleased += TextFieldKeyReleased;

            // Removes every handler once _d_table is cleared or disposed, so discarded fields from
            // a rebuild stop calling into this view.
            _d_table.Add(Disposable.Create(() =>
            {
                if (inputCell)
                    entry.Changed -= InputCellChanged;
                else
                    entry.Changed -= OutputCellChanged;
                entry.FocusReceived -= ShowPencilImageForItem;
                entry.EditingEnded -= HidePencilImageForItem;
                entry.KeyReleased -= TextFieldKeyReleased;
            }));

            return entry;
        }
        /// <summary>
        /// Only Escape is handled. Every other key release is ignored.
        /// </summary>
        private void TextFieldKeyReleased(object sender, NSKey key)
        {
            if (key == NSKey.Escape)
            {
                EscapeTextFieldFocus(sender as ThemedTextField2);
            }
        }
        /// <summary>
        /// Moves focus to the last empty text field in the table, skipping the one being left. If
        /// no empty field exists, or the view has no window, focus stays where it is.
        /// </summary>
        private void EscapeTextFieldFocus(ThemedTextField2 focusedField = null)
        {
            var lastTextField = SubviewCollector.CollectSubviews<ThemedTextField2>(_tableStackView)
                .LastOrDefault(_ => _ != focusedField && string.IsNullOrEmpty(_.StringValue));

            if (lastTextField == null)
            {
                return;
            }

            Window?.MakeFirstResponder(lastTextField);
        }
        /// <summary>
        /// Gives focus to the last text field found in the last row. This does nothing when the
        /// table has no rows or the view is not in a window.
        /// </summary>
        private void MakeLastTableItemFirstResponder()
        {
            var lastRowView = _tableStackView.Subviews.LastOrDefault();
            if (lastRowView != null)
            {
                var lastTextField = SubviewCollector.CollectSubviews<ThemedTextField2>(lastRowView).LastOrDefault();
                if (lastTextField == null)
                {
                    return;
                }

                Window?.MakeFirstResponder(lastTextField);
            }
        }
        private void ShowPencilImageForItem(object sender, EventArgs e)
        {
            // Here the sender is the field itself. The end-editing handler below gets an
            // NSNotification instead and must unwrap its Object.
            var editItem      = sender as ThemedTextField2;
            var containerView = editItem.Superview;
            // The field's superview is the themed container from InputsRow or OutputsRow, whose
            // only CachedIconImage is the pencil.
            containerView.Subviews.FirstOrDefault(_  => _ is CachedIconImage).Hidden = false;
        }
        private void HidePencilImageForItem(object sender, EventArgs e)
        {
            var editItem      = (sender as NSNotification).Object as ThemedTextField2;
            var containerView = editItem.Superview;
            containerView.Subviews.FirstOrDefault(_  => _ is CachedIconImage).Hidden = true;
            // Every finished edit asks the view model to rebuild its rows, and a resulting
            // collection change causes a full rebuild through RebuildTable.
            _vm.RebuildTableRows.Execute(null);
        }
        /// <summary>
        /// Copies the typed text into the row's InputValue. The row is found by the field's
        /// position in the view tree.
        /// </summary>
        private void InputCellChanged(object sender, EventArgs e)
        {
			var textField = (sender as NSNotification).Object as ThemedTextField2;
            var probeRow  = FindProbeRowFromSubview(textField);

            // Writes only when the text differs from the model value, avoiding a redundant
            // assignment on each change notification.
            if (probeRow.InputValue != textField.StringValue)
                probeRow.InputValue = textField.StringValue;
        }
        /// <summary>
        /// The same as InputCellChanged, but writes OutputValue.
        /// </summary>
        private void OutputCellChanged(object sender, EventArgs e)
        {
			var textField = (sender as NSNotification).Object as ThemedTextField2;
			var probeRow  = FindProbeRowFromSubview(textField);
			
            if (probeRow.OutputValue != textField.StringValue)
                probeRow.OutputValue = textField.StringValue;
        }
        /// <summary>
        /// Maps a field back to its row view model by position. This depends on the nesting built
        /// by RowCell and InputsRow or OutputsRow, and on the stack's order matching TableItems.
        /// </summary>
        private ProbeScalingTableRowViewModel FindProbeRowFromSubview(ThemedTextField2 textField)
        {
            // The four hops are field, then themed container, then column border view, then row
            // content, ending at the row container that sits directly in the table stack.
            NSView headView = textField.Superview.Superview.Superview.Superview as NSView;

			// UpdateTable adds rows in collection order, so the row container's index among the
			// stack's subviews is its index in TableItems.
			var index = headView.Superview.Subviews.ToList().IndexOf(headView);

            return _vm.TableItems[index];
        }
        /// <summary>
        /// Removes every row view from the stack and releases all per-row bindings, leaving an
        /// empty stack ready for UpdateTable.
        /// </summary>
        private void RemoveArrangedRowCellsFromStackView()
        {
			_tableStackView.RemoveConstraints(_tableStackView.Constraints);
            // The array is read once, so removing views in the loop does not shift the items still
            // to be visited.
            var arrangedSubViews = _tableStackView.Subviews;
			var i = 0;
            while (i < arrangedSubViews.Length)
            {
				var subView = arrangedSubViews[i];
                _tableStackView.RemoveArrangedSubview(subView);
				// RemoveArrangedSubview alone leaves the view in the stack's subviews. This second
				// call takes it out of the hierarchy.
				subView.RemoveFromSuperview();
				i++;
            }
            // Clear disposes every per-row disposable but leaves the composite usable for the next
            // rebuild, which Dispose would not.
            _d_table.Clear();
        }
        #endregion

        #region overrides-cocoa
        /// <summary>
        /// Releases both groups, which also removes the TableItems change handler held in _d_cell,
        /// and then lets the base class release itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _d_cell.Dispose();
                _d_table.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
