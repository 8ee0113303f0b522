/*
 * Builds the AppKit panel for a probe's scaling equation. It has a centered localized description,
 * an editable line that reads "y= [gradient] x + [offset] [unit]", and an input/output example
 * table with one row per view-model table item. The constructor runs Init, which calls builder
 * methods that create labels and fields, bind them to the view model through AttachMethodUp, and
 * constrain them with anchors inside their own holder views. Edits flow back through the two
 * fields' Changed handlers into the view model's Gradient and Offset strings, while GradientValid
 * and OffsetValid switch each box's border theme. Every control, localization handle and
 * subscription created along the way is added to the one shared _disposables collection.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;

namespace SerialDecodingViews
{
    /// <summary>
    /// Sized entirely through Auto Layout: the description is pinned to this view's top and the
    /// example block to its bottom, so the view's height follows its content.
    /// </summary>
    public class ProbesScalingView : ResizableView
    {
        #region Objects

        /// <summary>
        /// Source for every value bound on this page and the sink for edited gradient and offset
        /// text; the example rows bind to the row view models in its TableItems instead.
        /// </summary>
        private readonly ProbesScalingEquationViewModel _viewModel;
        /// <summary>
        /// Collects every created control, localization handle, binding and handler-removal action,
        /// so that disposing this one object tears all of them down together.
        /// </summary>
        private readonly CompositeDisposable _disposables;

        /// <summary>
        /// Editable gradient field, assigned in CreateGradientHolder and read by GradientOnChanged,
        /// so the handler relies on that builder having run first.
        /// </summary>
        private ThemedTextField2 _gradient;
        /// <summary>
        /// Editable offset field, assigned in CreateOffsetHolder and read by OffsetOnChanged.
        /// </summary>
        private ThemedTextField2 _offset;

        #endregion

        /// <summary>
        /// A null view model fails inside Init at the latest when TableItems is enumerated, because
        /// nothing here checks it.
        /// </summary>
        public ProbesScalingView(ProbesScalingEquationViewModel viewModel)
        {
            // Needed because this view is positioned by constraints; autoresizing-mask constraints
            // would otherwise compete with them.
            TranslatesAutoresizingMaskIntoConstraints = false;

            _viewModel = viewModel;
            // Created before Init, because every builder that Init calls adds to it.
            _disposables = new CompositeDisposable();

            Init();

            // Runs only after Init, so all bindings to the view model already exist when it is
            // invalidated.
            _viewModel.Invalidate();
        }

        /// <summary>
        /// Assembles the three sections and stacks them vertically, each centered horizontally in
        /// this view.
        /// </summary>
        private void Init()
        {
            #region Objects

            var descriptionTag = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium
            };
            _disposables.Add(descriptionTag);
            // Localize ties the label's text to the resource key; its returned handle is disposed
            // with everything else.
            _disposables.Add(descriptionTag.Localize("Probes.ScalingEquationDescription"));

            // Both holders come back fully built and internally constrained; only their placement
            // inside this view is left to the constraints below.
            var equationHolder = CreateEquationHolder();
            var exampleHolder = ExampleHolder();

            #endregion

            // Layout notes:
            // description on top, equation below it, example table at the bottom

            AddSubview(descriptionTag);
            // Subview order only sets drawing order; the vertical order comes from the
            // constraints.
            AddSubview(exampleHolder);
            AddSubview(equationHolder);

            // The description and example block get fixed widths from ConstantTable.a, while the
            // equation holder takes the width of its contents. The bottom pin on the example block
            // closes the chain, so this view's height is determined. If TrailingInset were 10, the
            // equation would sit 5 points below the description and the example 12 points below
            // the equation.
            AddConstraints(new[]
            {
                descriptionTag.TopAnchor.ConstraintEqualTo(TopAnchor),
                descriptionTag.CenterXAnchor.ConstraintEqualTo(CenterXAnchor),
                descriptionTag.WidthAnchor.ConstraintEqualTo(ConstantTable.a(217)),

                equationHolder.TopAnchor.ConstraintEqualTo(descriptionTag.BottomAnchor, SpacingMetrics.TrailingInset - 5),
                equationHolder.CenterXAnchor.ConstraintEqualTo(CenterXAnchor),

                exampleHolder.TopAnchor.ConstraintEqualTo(equationHolder.BottomAnchor, SpacingMetrics.TrailingInset + 2),
                exampleHolder.CenterXAnchor.ConstraintEqualTo(CenterXAnchor),
                exampleHolder.WidthAnchor.ConstraintEqualTo(ConstantTable.a(144)),
                exampleHolder.BottomAnchor.ConstraintEqualTo(BottomAnchor)
            });
        }

        #region Holders

        /// <summary>
        /// Builds the equation row from left to right: "y=", the gradient box, "x +", the offset
        /// box, and the output unit, with the localized Gradient and Offset captions under their
        /// boxes. The holder's height spans from the boxes' top to the captions' bottom.
        /// </summary>
        private NSView CreateEquationHolder()
        {
            var holder = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };

            var equalsTag = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium,
                StringValue = "y="
            };
            _disposables.Add(equalsTag);

            // Also assigns _gradient and hooks its Changed handler.
            var gradientHolder = CreateGradientHolder();

            var gradientTag = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium
            };
            _disposables.Add(gradientTag);
            _disposables.Add(gradientTag.Localize("Probes.Gradient"));

            var plusTag = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium,
                StringValue = "x +"
            };
            _disposables.Add(plusTag);

            // Also assigns _offset and hooks its Changed handler.
            var offsetHolder = CreateOffsetHolder();

            var offsetTag = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium
            };
            _disposables.Add(offsetTag);
            _disposables.Add(offsetTag.Localize("Probes.Offset"));

            var outputUnit = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium
            };
            _disposables.Add(outputUnit);
            // The unit label is read-only; the setter lambda writes the view model's OutputUnit
            // string into it.
            _disposables.Add(outputUnit.AttachMethodUp(_viewModel, () => _viewModel.OutputUnit, s => outputUnit.StringValue = s));

            holder.AddSubview(equalsTag);
            holder.AddSubview(gradientHolder);
            holder.AddSubview(gradientTag);
            holder.AddSubview(plusTag);
            holder.AddSubview(offsetHolder);
            holder.AddSubview(outputUnit);
            holder.AddSubview(offsetTag);

            // Horizontal chain: each element's left edge meets the previous element's right edge,
            // and outputUnit's right edge ends the holder, so the holder's width is the sum of its
            // parts. The plain labels are centered on their box's vertical center so they line up
            // with the typed values.
            holder.AddConstraints(new[]
            {
                equalsTag.CenterYAnchor.ConstraintEqualTo(gradientHolder.CenterYAnchor),
                equalsTag.LeftAnchor.ConstraintEqualTo(holder.LeftAnchor),

                gradientHolder.LeftAnchor.ConstraintEqualTo(equalsTag.RightAnchor),
                gradientHolder.TopAnchor.ConstraintEqualTo(holder.TopAnchor),
                gradientHolder.WidthAnchor.ConstraintEqualTo(ConstantTable.a(97)),
                gradientHolder.HeightAnchor.ConstraintEqualTo(ConstantTable.a(5)),

                gradientTag.CenterXAnchor.ConstraintEqualTo(gradientHolder.CenterXAnchor),
                gradientTag.TopAnchor.ConstraintEqualTo(gradientHolder.BottomAnchor),
                gradientTag.BottomAnchor.ConstraintEqualTo(holder.BottomAnchor),

                plusTag.LeftAnchor.ConstraintEqualTo(gradientHolder.RightAnchor),
                plusTag.CenterYAnchor.ConstraintEqualTo(gradientHolder.CenterYAnchor),

                offsetHolder.LeftAnchor.ConstraintEqualTo(plusTag.RightAnchor),
                offsetHolder.TopAnchor.ConstraintEqualTo(holder.TopAnchor),
                offsetHolder.WidthAnchor.ConstraintEqualTo(ConstantTable.a(97)),

                offsetTag.CenterXAnchor.ConstraintEqualTo(offsetHolder.CenterXAnchor),
                offsetTag.TopAnchor.ConstraintEqualTo(offsetHolder.BottomAnchor),
                offsetTag.BottomAnchor.ConstraintEqualTo(holder.BottomAnchor),

                outputUnit.LeftAnchor.ConstraintEqualTo(offsetHolder.RightAnchor),
                outputUnit.CenterYAnchor.ConstraintEqualTo(offsetHolder.CenterYAnchor),
                outputUnit.RightAnchor.ConstraintEqualTo(holder.RightAnchor)
            });

            return holder;
        }

        /// <summary>
        /// Creates the editable gradient field inside a bordered themed box and wires both
        /// directions. AttachMethodUp fills the field from Gradient, and Changed writes edits back
        /// through GradientOnChanged.
        /// </summary>
        private NSView CreateGradientHolder()
        {
            // Single-line plain-text input: attribute editing is off, so only StringValue matters
            // to the handlers.
            _gradient = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Editable = true,
                Selectable = true,
                TextTheme = (ThemeArgs)ConstantTable.a(115),
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                Font = AppFonts.SystemFontMedium,
                FocusRingType = NSFocusRingType.None,
                AllowsEditingTextAttributes = false,
                MaximumNumberOfLines = 1,
                UsesSingleLineMode = true
            };

            // The matching unsubscribe is registered two lines below, so disposal also unhooks
            // this handler.
            _gradient.Changed += GradientOnChanged;
            _disposables.Add(_gradient.AttachMethodUp(_viewModel, () => _viewModel.Gradient, s => _gradient.StringValue = s));
            // Removes the instance handler when _disposables is disposed, so the field stops
            // calling back into this view.
            _disposables.Add(Disposable.Create(() => _gradient.Changed -= GradientOnChanged));
            _disposables.Add(_gradient);

            var gradientHolder = new ThemedView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundTheme = (ThemeArgs)ConstantTable.a(218),
                BorderTheme = (ThemeArgs)ConstantTable.a(102),
                BorderWidth = 1
            };
            // Shows validation on the border: true restores the border theme the box was created
            // with, and false switches to a different ConstantTable entry.
            _disposables.Add(gradientHolder.AttachMethodUp(_viewModel, () => _viewModel.GradientValid,
                b => gradientHolder.BorderTheme = (ThemeArgs)(b ? ConstantTable.a(102) : ConstantTable.a(108))));
            _disposables.Add(gradientHolder);

            gradientHolder.AddSubview(_gradient);

            // With a scrollable cell, text longer than the box scrolls horizontally within the
            // single line instead of being cut off at the edge.
            _gradient.Cell.Scrollable = true;

            // The field is inset 3 points from the left; the right inset and the height come from
            // ConstantTable, and vertical centering keeps it in the middle of the box whatever the
            // box's height.
            gradientHolder.AddConstraints(new[]
            {
                _gradient.LeftAnchor.ConstraintEqualTo(gradientHolder.LeftAnchor, 3),
                _gradient.RightAnchor.ConstraintEqualTo(gradientHolder.RightAnchor, ConstantTable.a(103)),
                _gradient.CenterYAnchor.ConstraintEqualTo(gradientHolder.CenterYAnchor),
                _gradient.HeightAnchor.ConstraintEqualTo(ConstantTable.a(20))
            });

            return gradientHolder;
        }

        /// <summary>
        /// Mirror of CreateGradientHolder for the offset: same field setup and box themes, bound to
        /// Offset and OffsetValid, with edits routed through OffsetOnChanged.
        /// </summary>
        private NSView CreateOffsetHolder()
        {
            _offset = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Editable = true,
                Selectable = true,
                TextTheme = (ThemeArgs)ConstantTable.a(115),
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                Font = AppFonts.SystemFontMedium,
                FocusRingType = NSFocusRingType.None,
                AllowsEditingTextAttributes = false,
                MaximumNumberOfLines = 1,
                UsesSingleLineMode = true
            };

            _offset.Changed += OffsetOnChanged;
            _disposables.Add(_offset.AttachMethodUp(_viewModel, () => _viewModel.Offset, s => _offset.StringValue = s));
            _disposables.Add(Disposable.Create(() => _offset.Changed -= OffsetOnChanged));
            _disposables.Add(_offset);

            var offsetHolder = new ThemedView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundTheme = (ThemeArgs)ConstantTable.a(218),
                BorderTheme = (ThemeArgs)ConstantTable.a(102),
                BorderWidth = 1
            };
            // true restores the creation-time border theme, and false swaps to the other entry,
            // exactly as for the gradient box.
            _disposables.Add(offsetHolder.AttachMethodUp(_viewModel, () => _viewModel.OffsetValid,
                b => offsetHolder.BorderTheme = (ThemeArgs)(b ? ConstantTable.a(102) : ConstantTable.a(108))));
            _disposables.Add(offsetHolder);

            offsetHolder.AddSubview(_offset);

            _offset.Cell.Scrollable = true;

            offsetHolder.AddConstraints(new[]
            {
                _offset.LeftAnchor.ConstraintEqualTo(offsetHolder.LeftAnchor, 3),
                _offset.RightAnchor.ConstraintEqualTo(offsetHolder.RightAnchor, ConstantTable.a(103)),
                _offset.CenterYAnchor.ConstraintEqualTo(offsetHolder.CenterYAnchor),
                _offset.HeightAnchor.ConstraintEqualTo(ConstantTable.a(20))
            });

            return offsetHolder;
        }

        /// <summary>
        /// Pushes the field's text into the view model on each edit. The inequality check skips the
        /// assignment when the strings already match, so an unchanged value does not run the view
        /// model's setter again. If the field goes from "2" to "2.5", Gradient becomes "2.5"; if
        /// Gradient already holds "2.5", nothing is written.
        /// </summary>
        private void GradientOnChanged(object sender, EventArgs eventArgs)
        {
            if (_viewModel.Gradient != _gradient.StringValue)
                _viewModel.Gradient = _gradient.StringValue;
        }

        /// <summary>
        /// Same rule for the offset: Offset is written only when it differs from the field's text.
        /// </summary>
        private void OffsetOnChanged(object sender, EventArgs eventArgs)
        {
            if (_viewModel.Offset != _offset.StringValue)
                _viewModel.Offset = _offset.StringValue;
        }

        #endregion

        #region Example

        /// <summary>
        /// Builds the example block: a left-aligned localized title, the Input/Output header, and a
        /// bordered table whose vertical stack holds one row per TableItems entry.
        /// </summary>
        private NSView ExampleHolder()
        {
            var holder = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };

            //example title
            var exampleTag = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium
            };
            _disposables.Add(exampleTag);
            _disposables.Add(exampleTag.Localize("Probes.Example"));

            var exampleHeader = CreateExampleHeader();

            // Passed the Left, Top and Right edge flags; each row's two cells are passed their own
            // Right and Bottom flags.
            var exampleTable = new BorderView(BorderEdges.Left | BorderEdges.Top | BorderEdges.Right);
            _disposables.Add(exampleTable);

            // Zero spacing keeps the rows flush against each other. DetachesHiddenViews removes
            // any row that becomes hidden from the arrangement.
            var stackView = new NSStackView
            {
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Distribution = NSStackViewDistribution.GravityAreas,
                Spacing = 0,
                Alignment = NSLayoutAttribute.Right,
                TranslatesAutoresizingMaskIntoConstraints = false,
                DetachesHiddenViews = true
            };

            exampleTable.AddSubview(stackView);

            // Rows are built once, in enumeration order; an empty TableItems leaves the stack with
            // no rows.
            foreach (var row in _viewModel.TableItems)
            {
                var exampleRow = CreateExampleRow(row);
                stackView.AddArrangedSubview(exampleRow);
            }

            // Pinning all four edges makes the table exactly as tall as its stacked rows.
            exampleTable.AddConstraints(new[]
            {
                stackView.TopAnchor.ConstraintEqualTo(exampleTable.TopAnchor),
                stackView.RightAnchor.ConstraintEqualTo(exampleTable.RightAnchor),
                stackView.LeftAnchor.ConstraintEqualTo(exampleTable.LeftAnchor),
                stackView.BottomAnchor.ConstraintEqualTo(exampleTable.BottomAnchor)
            });

            holder.AddSubview(exampleTag);
            holder.AddSubview(exampleHeader);
            holder.AddSubview(exampleTable);

            // Title, header and table stack top to bottom at the holder's full width. The -1
            // constant starts the table one point above the header's bottom, so the two overlap by
            // that point.
            holder.AddConstraints(new[]
            {
                exampleTag.TopAnchor.ConstraintEqualTo(holder.TopAnchor),
                exampleTag.RightAnchor.ConstraintEqualTo(holder.RightAnchor),
                exampleTag.LeftAnchor.ConstraintEqualTo(holder.LeftAnchor),

                exampleHeader.TopAnchor.ConstraintEqualTo(exampleTag.BottomAnchor, SpacingMetrics.TrailingInset + 2),
                exampleHeader.RightAnchor.ConstraintEqualTo(holder.RightAnchor),
                exampleHeader.LeftAnchor.ConstraintEqualTo(holder.LeftAnchor),

                exampleTable.TopAnchor.ConstraintEqualTo(exampleHeader.BottomAnchor, -1),
                exampleTable.RightAnchor.ConstraintEqualTo(holder.RightAnchor),
                exampleTable.LeftAnchor.ConstraintEqualTo(holder.LeftAnchor),
                exampleTable.BottomAnchor.ConstraintEqualTo(holder.BottomAnchor)
            });

            return holder;
        }

        /// <summary>
        /// Builds the header row: the Input and Output captions side by side. Each gets the
        /// ConstantTable.a(105) width that CreateExampleRow also gives its two cells, so the
        /// captions sit over their columns.
        /// </summary>
        private NSView CreateExampleHeader()
        {
            var holder = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };

            var inputTag = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium
            };
            _disposables.Add(inputTag);
            _disposables.Add(inputTag.Localize("Probes.ScalingEquationInput"));

            var outputTag = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium
            };
            _disposables.Add(outputTag);
            _disposables.Add(outputTag.Localize("Probes.ScalingEquationOutput"));

            holder.AddSubview(inputTag);
            holder.AddSubview(outputTag);

            // The holder's width is the two caption widths added together, and its height is fixed
            // by the same ConstantTable.a(5) call used for each row.
            holder.AddConstraints(new[]
            {
                inputTag.TopAnchor.ConstraintEqualTo(holder.TopAnchor),
                inputTag.LeftAnchor.ConstraintEqualTo(holder.LeftAnchor),
                inputTag.BottomAnchor.ConstraintEqualTo(holder.BottomAnchor),
                inputTag.WidthAnchor.ConstraintEqualTo(ConstantTable.a(105)),

                outputTag.TopAnchor.ConstraintEqualTo(holder.TopAnchor),
                outputTag.LeftAnchor.ConstraintEqualTo(inputTag.RightAnchor),
                outputTag.RightAnchor.ConstraintEqualTo(holder.RightAnchor),
                outputTag.BottomAnchor.ConstraintEqualTo(holder.BottomAnchor),
                outputTag.WidthAnchor.ConstraintEqualTo(ConstantTable.a(105)),

                holder.HeightAnchor.ConstraintEqualTo(ConstantTable.a(5))
            });

            return holder;
        }

        /// <summary>
        /// Builds one table row for a row view model: an input cell and an output cell, each a
        /// BorderView around a read-only label bound to InputValue or OutputValue.
        /// </summary>
        private NSView CreateExampleRow(ProbeScalingExampleTableRowViewModel viewModel)
        {
            var holder = new NSView() {TranslatesAutoresizingMaskIntoConstraints = false};

            // Invalidated before its labels are bound, whereas the page's view model is
            // invalidated only after Init finishes.
            viewModel.Invalidate();

            var titleHolder = new BorderView(BorderEdges.Right | BorderEdges.Bottom);
            _disposables.Add(titleHolder);

            var input = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium
            };
            _disposables.Add(input);
            // The input label follows the row's InputValue through the setter lambda; the
            // subscription lives in the shared _disposables, not in a per-row collection.
            _disposables.Add(input.AttachMethodUp(viewModel, () => viewModel.InputValue, s => input.StringValue = s));

            titleHolder.AddSubview(input);

            // The label fills its cell, starting 2 points below the top edge.
            titleHolder.AddConstraints(new[]
            {
                input.TopAnchor.ConstraintEqualTo(titleHolder.TopAnchor, 2),
                input.LeftAnchor.ConstraintEqualTo(titleHolder.LeftAnchor),
                input.RightAnchor.ConstraintEqualTo(titleHolder.RightAnchor),
                input.BottomAnchor.ConstraintEqualTo(titleHolder.BottomAnchor)
            });

            // The output cell is passed only the Bottom edge flag, while the input cell to its
            // left is passed Right and Bottom.
            var resultHolder = new BorderView(BorderEdges.Bottom);
            _disposables.Add(resultHolder);

            var output = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium
            };
            _disposables.Add(output);
            // The output label follows the row's OutputValue the same way, and is also owned by
            // the shared _disposables.
            _disposables.Add(output.AttachMethodUp(viewModel, () => viewModel.OutputValue, s => output.StringValue = s));

            resultHolder.AddSubview(output);

            resultHolder.AddConstraints(new[]
            {
                output.TopAnchor.ConstraintEqualTo(resultHolder.TopAnchor, 2),
                output.LeftAnchor.ConstraintEqualTo(resultHolder.LeftAnchor),
                output.RightAnchor.ConstraintEqualTo(resultHolder.RightAnchor),
                output.BottomAnchor.ConstraintEqualTo(resultHolder.BottomAnchor)
            });

            holder.AddSubview(titleHolder);
            holder.AddSubview(resultHolder);

            // Both cells span the row's full height. The two equal column widths match the
            // header's columns, so each value sits under its caption.
            holder.AddConstraints(new[]
            {
                titleHolder.TopAnchor.ConstraintEqualTo(holder.TopAnchor),
                titleHolder.LeftAnchor.ConstraintEqualTo(holder.LeftAnchor),
                titleHolder.BottomAnchor.ConstraintEqualTo(holder.BottomAnchor),
                titleHolder.WidthAnchor.ConstraintEqualTo(ConstantTable.a(105)),

                resultHolder.TopAnchor.ConstraintEqualTo(holder.TopAnchor),
                resultHolder.LeftAnchor.ConstraintEqualTo(titleHolder.RightAnchor),
                resultHolder.RightAnchor.ConstraintEqualTo(holder.RightAnchor),
                resultHolder.BottomAnchor.ConstraintEqualTo(holder.BottomAnchor),
                resultHolder.WidthAnchor.ConstraintEqualTo(ConstantTable.a(105)),

                holder.HeightAnchor.ConstraintEqualTo(ConstantTable.a(5))
            });

            return holder;
        }

        #endregion
    }
}
