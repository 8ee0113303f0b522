/*
 * Builds one row of a channel label editor for a channel view model: a colored channel name
 * column, a preset autocomplete button, a notes text box and a status grid, laid out left to right
 * with Auto Layout constraints. The constructor creates the controls, then places and constrains
 * them, then binds them to the view model, in that order, since the later steps read the fields
 * the first one creates. The name's text and color, the notes and the status follow the view
 * model, and the notes placeholder is looked up again when the culture changes. Subscriptions and
 * owned controls go into one CompositeDisposable, which Dispose releases.
 */
using System;
using System.Globalization;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.IoC;
namespace SerialDecodingViews
{
    public class ChannelLabelInformationView : ResizableView
    {
        /// <summary>
        /// Static, so every instance shares it, and each constructor assigns it again; the notes
        /// placeholder and the culture subscription read it.
        /// </summary>
        private static Localizer localizer;

        private readonly ChannelLabelInformationViewModel channelLabelInformationVm;
        /// <summary>
        /// Holds the view model subscriptions and the controls this view disposes; it is released
        /// in Dispose.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly bool includeChannelColoringBorder;
        /// <summary>
        /// Width of the marker column beside the channel name: 10 when the coloring border is
        /// included, otherwise 0.
        /// </summary>
        private readonly int topBorderConstraint;

        private EllipsizedLabel channelNameField;

        private ThemedTextField2 channelNameStackedView;

        private NSStackView fullContainer;

        private AutoCompleteButton presetUiView;

        private ThemedView notesStackedView;

        private ThemedTextField2 notesField;

        private CollectionGridView<ChannelLabelInformationViewModel> statusGridView;

        /// <summary>
        /// Resolved once for the type and used here only for the marker label's text.
        /// </summary>
        private static readonly Localizer reusableLocalizedStrings = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

        /// <summary>
        /// Fixed width of the whole name column; it also caps the name label's width in
        /// InitializeUi.
        /// </summary>
        private static readonly nfloat channelNameWidth = ConstantTable.a(58);

        private Color channelColor;

        public ChannelLabelInformationView(ChannelLabelInformationViewModel channelLabelInformationViewModel, bool includeChannelColorBorder)
        {
            localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

            channelLabelInformationVm = channelLabelInformationViewModel;
            includeChannelColoringBorder = includeChannelColorBorder;
            // For example, with the border the marker column is 10 wide, and the name label's
            // MaxWidth becomes channelNameWidth minus 10, so both fit in the column.
            var topConstantAdjustment = includeChannelColorBorder ? 10 : 0;
            topBorderConstraint = topConstantAdjustment;

            this.InitializeUi();
            this.AddSubViews();
            this.InitializeBindings();
            ViewLayoutHelpers.LayoutSubviewsRecursively(this);
        }

        /// <summary>
        /// Setting this also recolors the channel name label from the RGB components of the value.
        /// </summary>
        private Color ChannelColor
        {
            get => channelColor;
            set
            {
                channelColor = value;
                channelNameField.TextColor = CreateColorFromCommonTemperatureWrapper(value);
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Arranged subviews are detached from the stack and from their superview before
                // the owned controls and subscriptions are disposed.
                foreach (var view in fullContainer.Views)
                {
                    fullContainer.RemoveArrangedSubview(view);
                    view.RemoveFromSuperview();
                }

                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void AddSubViews()
        {
            AddSubview(presetUiView);
            AddSubview(fullContainer);

            // The name label is always the first arranged view; the marker label, when present, is
            // appended after it.
            fullContainer.AddArrangedSubview(channelNameField);

            ThemedView notesView = this.notesStackedView;
            // Insets the notes text box 5 points from the left and 2 from the top of its container
            // and pins the right and bottom edges flush.
            notesView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.notesField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, notesView, NSLayoutAttribute.Left, 1, 5),
                NSLayoutConstraint.Create(this.notesField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, notesView, NSLayoutAttribute.Top, 1, 2),
                NSLayoutConstraint.Create(this.notesField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, notesView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.notesField, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, notesView, NSLayoutAttribute.Bottom, 1, 0)
            });

            AddSubview(statusGridView);

            // With the border, the name label spans the stack's full height, and the marker sits
            // directly to its right, top-aligned, with a fixed width of topBorderConstraint.
            if (includeChannelColoringBorder)
            {
                fullContainer.AddArrangedSubview(channelNameStackedView);
                fullContainer.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(channelNameField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, fullContainer, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(channelNameField, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, fullContainer, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(channelNameStackedView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, channelNameField, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(channelNameStackedView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, channelNameField, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(channelNameStackedView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, topBorderConstraint)
                });
            }
            else
            {
                // Without the border, the name label fills the stack on all four sides.
                fullContainer.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(channelNameField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, fullContainer, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(channelNameField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, fullContainer, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(channelNameField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, fullContainer, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(channelNameField, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, fullContainer, NSLayoutAttribute.Bottom, 1, 0)
                });
            }

            // Row layout: the name column is pinned left and centered vertically; the preset
            // button sits 9 points to its right, and the notes container 9 points after that. The
            // status grid is pinned right with a fixed width, and the notes container's right edge
            // is tied to the grid's left edge with a ConstantTable offset. The preset button,
            // notes container and grid are all aligned to the top.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(fullContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(fullContainer, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(fullContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, channelNameWidth),

                NSLayoutConstraint.Create(presetUiView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, fullContainer, NSLayoutAttribute.Right, 1, 9),
                NSLayoutConstraint.Create(presetUiView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(presetUiView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(215)),
                NSLayoutConstraint.Create(presetUiView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(5)),

                NSLayoutConstraint.Create(notesStackedView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, presetUiView, NSLayoutAttribute.Right, 1, 9),
                NSLayoutConstraint.Create(notesStackedView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, statusGridView, NSLayoutAttribute.Left, 1, ConstantTable.a(81)),
                NSLayoutConstraint.Create(notesStackedView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),

                NSLayoutConstraint.Create(statusGridView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(statusGridView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(statusGridView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(11))
            });
        }

        /// <summary>
        /// Builds an NSColor from the red, green and blue components of the channel color only.
        /// </summary>
        private NSColor CreateColorFromCommonTemperatureWrapper(Color channelColor)
        {
            return NSColor.FromRgb(channelColor.R, channelColor.G, channelColor.B);
        }

        /// <summary>
        /// Handler for view model color changes; the label's color is reassigned only when the
        /// comparison finds it different.
        /// </summary>
        private void OnChannelColorChanged(Color color)
        {
            if (this.channelNameField.TextColor != CreateColorFromCommonTemperatureWrapper(color))
            {
                this.channelNameField.TextColor = CreateColorFromCommonTemperatureWrapper(color);
            }
        }

        private void InitializeBindings()
        {
            // Seeds the name and color at once, so the label is correct before any change
            // notification arrives.
            this.channelNameField.StringValue = this.channelLabelInformationVm.Name;
            this.channelNameField.TextColor = CreateColorFromCommonTemperatureWrapper(this.channelLabelInformationVm.ChannelColor);

            // The subscription is kept in disposables so it ends when the view is disposed.
            var colorSubscription = this.channelLabelInformationVm.AttachMethodUp(() => this.channelLabelInformationVm.ChannelColor, this.OnChannelColorChanged);
            this.disposables.Add(colorSubscription);

            ControlFactory.BindTextBoxSimple<EllipsizedLabel>(this.channelLabelInformationVm, this.channelNameField, () => this.channelLabelInformationVm.Name, this.disposables);

            // The notes box reads and writes the same Notes property, so user edits flow back to
            // the view model.
            ControlFactory.BindTextBoxTwoWay(this.channelLabelInformationVm, this.notesField, () => this.channelLabelInformationVm.Notes, () => this.channelLabelInformationVm.Notes, this.disposables);

            // Keeps the notes placeholder in step with the current culture.
            this.disposables.Add(localizer.CultureChanged.Subscribe(OnCultureChanged));
            // The grid and preset button are owned by this view, so they are disposed along with
            // the subscriptions.
            this.disposables.Add(this.statusGridView);
            this.disposables.Add(this.presetUiView);
        }

        private void InitializeUi()
        {
            // Spacing 0 keeps the marker label directly against the name label, so the two widths
            // add up to the column width.
            fullContainer = new NSStackView
                {
                    Orientation = NSUserInterfaceLayoutOrientation.Horizontal,
                    Alignment = NSLayoutAttribute.Left,
                    Distribution = NSStackViewDistribution.Fill,
                    TranslatesAutoresizingMaskIntoConstraints = false,
                    Spacing = 0
                };

            // A read-only, single-line label that truncates in the middle. Its MaxWidth leaves
            // room for the marker column when the border is included.
            this.channelNameField = new EllipsizedLabel(AppFonts.SystemFontMedium, (float)AppFonts.SystemFontExtraSmall.PointSize)
            {
                Alignment = NSTextAlignment.Left,
                Bezeled = false,
                Bordered = false,
                TruncateEnabled = true,
                DrawsBackground = false,
                Editable = false,
                Enabled = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle,
                MaxWidth = channelNameWidth - this.topBorderConstraint,
                StringValue = this.channelLabelInformationVm.Name,
                TranslatesAutoresizingMaskIntoConstraints = false,
                UsesSingleLineMode = true
            };
            this.disposables.Add(this.channelNameField);

            // The marker label is created only with the border; AddSubViews checks the same flag
            // before it uses it.
            if (includeChannelColoringBorder)
            {
                channelNameStackedView = ControlFactory.MakeLabel(this.disposables, this.fullContainer, false);
                channelNameStackedView.TranslatesAutoresizingMaskIntoConstraints = false;
                this.channelNameStackedView.StringValue = reusableLocalizedStrings.GetString(@"LoadAndSave.ValidationMarker");
            }

            // The autocomplete button is driven by the view model's channel label list and uses
            // the given resource key for its label.
            presetUiView = new AutoCompleteButton(
                channelLabelInformationVm.ChannelLabelAutoCompleteListBoxVm,
                                                               "ChannelLabels.ChannelPresetComboBox_Select_Label",
                                                               true,
                                                               true,
                                                               true,
                                                               ConstantTable.a(113));

            // The notes text box is created inside its own container, which AddSubViews then
            // constrains with insets.
            this.notesStackedView = ControlFactory.MakeContainer(this.disposables, this);
            this.notesField = ControlFactory.MakeDefaultTextBox(this.disposables, this.notesStackedView);
            this.notesField.PlaceholderString = localizer.GetString(@"ChannelLabels.AutomotiveDetailsChannel_Enter_Channel_Notes");

            // Notes are copied only when non-empty, so an empty or null value leaves the
            // placeholder showing.
            if (!string.IsNullOrEmpty(this.channelLabelInformationVm.Notes))
                this.notesField.StringValue = this.channelLabelInformationVm.Notes;

            // The grid binds two-way to CurrentStatus and offers StatusChoices. Each choice's
            // resource key is built by prefixing it, so a status X yields
            // ChannelLabels.ChannelStatus.X.
            this.statusGridView = new CollectionGridView<ChannelLabelInformationViewModel>(
                this.channelLabelInformationVm,
                vm => vm.CurrentStatus,
                vm => vm.StatusChoices,
                status => "ChannelLabels.ChannelStatus." + status,
                null,
                BindingMode.TwoWay,
                true,
                3,
                null,
                -1,
                -1)
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
        }

        /// <summary>
        /// Re-reads the placeholder from the shared localizer, which returns the text for the
        /// culture now active.
        /// </summary>
        private void OnCultureChanged(CultureInfo culture)
        {
            this.notesField.PlaceholderString = localizer.GetString("ChannelLabels.AutomotiveDetailsChannel_Enter_Channel_Notes");
        }
    }
}
