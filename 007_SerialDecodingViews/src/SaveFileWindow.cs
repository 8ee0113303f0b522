/*
 * Builds a Cocoa save-file dialog whose controls mirror a SaveFileProcessViewModel. The left panel
 * holds the folder, file name, file type, range, file size and action buttons. The right panel
 * shows either a vehicle-details view or a test-and-measurement view, chosen by IsAutomotive.
 * CreateControls builds the views, AddSubviews places them, and the Constrain methods pin them
 * with Auto Layout; each step reads fields the previous one fills, so they must run in that order.
 * InitializeBindings then localizes text, binds commands and feeds view-model properties into
 * protected properties whose setters update controls. Every binding, located view and the key
 * monitor goes into one CompositeDisposable, released in Dispose.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Engineering;
using Velbebex.Services.Themes;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.MVVM.ViewLocation;

namespace SerialDecodingViews
{
    public partial class SaveFileWindow : NSWindow
    {
        /// <summary>
        /// Created only when isUploadAvailable is true and stays null otherwise, like the
        /// save-and-upload button and autoControlView.
        /// </summary>
        private ThemedTextField2 requiredForUploadLabel;

        private ThemedButton3 folderFinderButton;

        private ThemedButton3 cancelButton;

        private ThemedButton3 saveButton;

        private ThemedButton3 saveAndUploadButton;

        private ResizableView mainPanel;

        private ResizableView componentPanel;

        /// <summary>
        /// Sits inside folderContainer rather than directly in mainPanel, so the container can draw
        /// the validity border around it.
        /// </summary>
        private ThemedTextField2 folderTextBox;

        private ThemedTextField2 folderLabel;

        private ThemedView folderContainer;

        private ThemedTextField2 fileNameTextBox;

        private ThemedTextField2 fileNameLabel;

        private ThemedView fileNameContainer;

        private ThemedButton3 fileTypeView;

        private ThemedTextField2 fileTypeLabel;

        private ThemedTextField2 rangeTextBox;

        private ThemedView rangeContainer;

        private ThemedTextField2 waveformSelectionLabel;

        /// <summary>
        /// Grid of range choices bound to SelectedRange and RangeChoices; it is built in
        /// CreateControls but only added to disposables in BindControls.
        /// </summary>
        private CollectionGridView<SaveFileProcessViewModel> rangeSelector;

        private ThemedTextField2 fileSizeLabel;

        /// <summary>
        /// View located for the view model's AutoControlVm; it exists only when upload is
        /// available.
        /// </summary>
        private NSView autoControlView;

        /// <summary>
        /// Text form of the last value given to FileSize; the FileSize getter parses this string
        /// instead of asking the view model.
        /// </summary>
        private string fileSizeText;

        /// <summary>
        /// Backing fields for the protected properties below; their setters also push the value
        /// into the matching controls.
        /// </summary>
        private bool saveEnabled;

        private bool saveAndUploadEnabled;

        private bool bufferRangeSelectorVisible;

        private bool rangeVisible;

        private bool bufferRangeInputEnabled;

        /// <summary>
        /// The only data source for the window; every binding, command and layout branch reads from
        /// it.
        /// </summary>
        private readonly SaveFileProcessViewModel viewModel;

        /// <summary>
        /// Owns the controls from ControlFactory, the located views, every binding and the
        /// key-monitor removal; disposing it tears all of these down at once.
        /// </summary>
        private readonly CompositeDisposable disposables;

        /// <summary>
        /// Static, so all windows share it; the FileSize setter reads the save-process format
        /// strings from it.
        /// </summary>
        private static Localizer localizer;

        /// <summary>
        /// Exactly one of this and testAndMeasurementView is created, depending on IsAutomotive;
        /// the other stays null.
        /// </summary>
        private ResizableView vehicleDetailsView;

        private ResizableView testAndMeasurementView;

        private readonly IViewLocator viewLocator;

        /// <summary>
        /// Decides whether the upload controls are built, placed, constrained and bound, so it must
        /// hold its final value before CreateControls runs.
        /// </summary>
        private bool isUploadAvailable;

        /// <summary>
        /// Fixed width for the vehicle-details view, computed once per type as a table value minus
        /// four caption widths.
        /// </summary>
        private static readonly nfloat vehicleDetailsWidth = (nfloat)ConstantTable.a(112) - (nfloat)4 * SpacingMetrics.CaptionWidth;

        /// <summary>
        /// Shared image size for the folder, save and save-and-upload button icons.
        /// </summary>
        private static readonly CGSize buttonContentSize = new CGSize(ConstantTable.c(29), ConstantTable.c(21));

        /// <summary>
        /// The getter returns whatever TryParse writes to result from fileSizeText, parsed in
        /// Bytes; the setter rebuilds the size label text.
        /// </summary>
        protected EngineeringNumber FileSize
        {
            get
            {
                EngineeringNumber.TryParse(this.fileSizeText, out var result, EngineeringUnit.Bytes);
                return result;
            }
            set
            {
                // Picks the many-files or one-file format from the localizer and fills it from the
                // view model's FileCount and FileSize, not from value.
                string str;
                if (this.viewModel.IsManyFiles)
                {
                    str = string.Format(LocalizerExtensions.GetString(localizer, "CommonTerms.SaveProcess.ManyFiles"), this.viewModel.FileCount, this.viewModel.FileSize);
                }
                else
                {
                    str = string.Format(LocalizerExtensions.GetString(localizer, "CommonTerms.SaveProcess.OneFile"), this.viewModel.FileSize);
                }
                // Stored before the label is updated, so a read of FileSize afterwards parses the
                // value just set.
                this.fileSizeText = value.ToString();
                // The text from the first string.Format is used again as a format string with
                // value as argument 0. Doubled braces left by the first pass (such as "{{0}}"
                // becoming "{0}") therefore become a placeholder for value here.
                this.fileSizeLabel.StringValue = string.Format(str, value);
            }
        }

        /// <summary>
        /// Target of the IsSaveEnabled binding; it keeps the save button's Enabled in step with the
        /// field.
        /// </summary>
        protected bool SaveEnabled
        {
            get { return this.saveEnabled; }
            set
            {
                this.saveEnabled = value;
                this.saveButton.Enabled = this.saveEnabled;
            }
        }

        /// <summary>
        /// Target of the SaveAndUploadButtonEnabled binding. It touches saveAndUploadButton without
        /// checking isUploadAvailable, so it is only bound inside that check.
        /// </summary>
        protected bool SaveAndUploadEnabled
        {
            get { return this.saveAndUploadEnabled; }
            set
            {
                this.saveAndUploadEnabled = value;
                this.saveAndUploadButton.Enabled = this.saveAndUploadEnabled;
            }
        }

        /// <summary>
        /// Hides or shows the range text box and its bordered container together, so no empty
        /// border is left behind.
        /// </summary>
        protected bool BufferRangeSelectorVisible
        {
            get { return this.bufferRangeSelectorVisible; }
            set
            {
                this.bufferRangeSelectorVisible = value;
                this.rangeTextBox.Hidden = !value;
                this.rangeContainer.Hidden = !value;
            }
        }

        /// <summary>
        /// Hides or shows the range grid, its caption and the file size label as one group.
        /// </summary>
        protected bool RangeVisible
        {
            get { return this.rangeVisible; }
            set
            {
                this.rangeVisible = value;
                this.rangeSelector.Hidden = !value;
                this.waveformSelectionLabel.Hidden = !value;
                this.fileSizeLabel.Hidden = !value;
            }
        }

        /// <summary>
        /// Stores the flag and then restyles the range text box through ApplyRangeInputEnabled, the
        /// same routine CreateControls uses for the first styling.
        /// </summary>
        protected bool BufferRangeInputEnabled
        {
            get { return this.bufferRangeInputEnabled; }
            set
            {
                this.bufferRangeInputEnabled = value;
                this.ApplyRangeInputEnabled(value);
            }
        }

        /// <summary>
        /// Must run after CreateControls and before the Constrain methods, because AppKit
        /// constraints can only be added to a view whose subtree contains both related views.
        /// Controls from ControlFactory receive their parent as an argument. The grid and the
        /// located views are created without one, so they are added here.
        /// </summary>
        private void AddSubviews()
        {
            this.mainPanel.AddSubview(this.rangeSelector);
            this.mainPanel.AddSubview(this.fileTypeView);
            // autoControlView is null without upload, so it is added only on this branch.
            if (this.isUploadAvailable)
            {
                this.mainPanel.AddSubview(this.autoControlView);
            }
            // Only the component view created for the current IsAutomotive value exists, so the
            // same test picks which one to add.
            if (this.viewModel.IsAutomotive)
            {
                this.componentPanel.AddSubview(this.vehicleDetailsView);
            }
            else
            {
                this.componentPanel.AddSubview(this.testAndMeasurementView);
            }
            this.ContentView.AddSubview(this.mainPanel);
            this.ContentView.AddSubview(this.componentPanel);
            // Switching off autoresizing-mask translation for each direct child of the content
            // view and both panels keeps AppKit from adding frame-based constraints that would
            // clash with the ones added later.
            NSView[] subviews = this.ContentView.Subviews;
            for (int i = 0; i < subviews.Length; i++)
            {
                subviews[i].TranslatesAutoresizingMaskIntoConstraints = false;
            }
            subviews = this.mainPanel.Subviews;
            for (int i = 0; i < subviews.Length; i++)
            {
                subviews[i].TranslatesAutoresizingMaskIntoConstraints = false;
            }
            subviews = this.componentPanel.Subviews;
            for (int i = 0; i < subviews.Length; i++)
            {
                subviews[i].TranslatesAutoresizingMaskIntoConstraints = false;
            }
        }

        /// <summary>
        /// Pins the chosen component view to all four edges of componentPanel, so the panel takes
        /// its size from that view. Only the automotive branch adds a fixed width
        /// (vehicleDetailsWidth); the test-and-measurement branch leaves the width to the view
        /// itself.
        /// </summary>
        private void ConstrainComponentPanel()
        {
            if (this.viewModel.IsAutomotive)
            {
                this.componentPanel.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(this.vehicleDetailsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.componentPanel, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(this.vehicleDetailsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.componentPanel, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(this.vehicleDetailsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.componentPanel, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(this.vehicleDetailsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.componentPanel, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(this.vehicleDetailsView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, vehicleDetailsWidth)
                });
                // Returning here keeps the test-and-measurement constraints from being created for
                // a view that is null in automotive mode.
                return;
            }
            this.componentPanel.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.testAndMeasurementView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.componentPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.testAndMeasurementView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.componentPanel, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.testAndMeasurementView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.componentPanel, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this.testAndMeasurementView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.componentPanel, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        /// <summary>
        /// Lays out mainPanel as one vertical stack: folder button at top-left, then folder, file
        /// name, file type and range rows, the file size label, and the buttons at the bottom. Each
        /// label's top sits LeadingInset below the control above it. Its bottom is tied to the next
        /// control's top with a table offset.
        /// </summary>
        private void ConstrainMainPanel()
        {
            // The three text-box containers get the same pattern. The box is inset by LeadingInset
            // on both sides and by 2 at the top, meets the bottom edge, and is centred in both
            // axes.
            this.folderContainer.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.folderTextBox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.folderContainer, NSLayoutAttribute.Left, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.folderTextBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.folderContainer, NSLayoutAttribute.Right, 1, -SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.folderTextBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.folderContainer, NSLayoutAttribute.Top, 1, 2),
                NSLayoutConstraint.Create(this.folderTextBox, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.folderContainer, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(this.folderTextBox, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this.folderContainer, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(this.folderTextBox, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this.folderContainer, NSLayoutAttribute.CenterY, 1, 0)
            });
            this.fileNameContainer.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.fileNameTextBox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.fileNameContainer, NSLayoutAttribute.Left, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.fileNameTextBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.fileNameContainer, NSLayoutAttribute.Right, 1, -SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.fileNameTextBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.fileNameContainer, NSLayoutAttribute.Top, 1, 2),
                NSLayoutConstraint.Create(this.fileNameTextBox, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.fileNameContainer, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(this.fileNameTextBox, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this.fileNameContainer, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(this.fileNameTextBox, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this.fileNameContainer, NSLayoutAttribute.CenterY, 1, 0)
            });
            this.rangeContainer.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.rangeTextBox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.rangeContainer, NSLayoutAttribute.Left, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.rangeTextBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.rangeContainer, NSLayoutAttribute.Right, 1, -SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.rangeTextBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.rangeContainer, NSLayoutAttribute.Top, 1, 2),
                NSLayoutConstraint.Create(this.rangeTextBox, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.rangeContainer, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(this.rangeTextBox, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this.rangeContainer, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(this.rangeTextBox, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this.rangeContainer, NSLayoutAttribute.CenterY, 1, 0)
            });
            // Containers, the file type view, the range grid and the range container all get a
            // fixed height of 22. Their left and right edges are tied to mainPanel, so the rows
            // share its width.
            this.mainPanel.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.folderFinderButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, LayoutMetrics.PrimaryMargin),
                NSLayoutConstraint.Create(this.folderFinderButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlHeight),
                NSLayoutConstraint.Create(this.folderFinderButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.folderFinderButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this.folderLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.folderLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.folderLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.folderFinderButton, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.folderLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.folderContainer, NSLayoutAttribute.Top, 1, ConstantTable.a(99)),
                NSLayoutConstraint.Create(this.folderContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(this.folderContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.folderContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.fileNameLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.fileNameLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.fileNameLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.folderContainer, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.fileNameLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.fileNameContainer, NSLayoutAttribute.Top, 1, ConstantTable.a(99)),
                NSLayoutConstraint.Create(this.fileNameContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(this.fileNameContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.fileNameContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.fileTypeLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.fileTypeLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.fileTypeLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.fileNameContainer, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.fileTypeLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.fileTypeView, NSLayoutAttribute.Top, 1, ConstantTable.a(99)),
                NSLayoutConstraint.Create(this.fileTypeView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(this.fileTypeView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.fileTypeView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.waveformSelectionLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.waveformSelectionLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.waveformSelectionLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.fileTypeView, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.waveformSelectionLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.rangeSelector, NSLayoutAttribute.Top, 1, ConstantTable.a(99)),
                NSLayoutConstraint.Create(this.rangeSelector, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(this.rangeSelector, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.rangeSelector, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.rangeContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.rangeContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.rangeSelector, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.rangeContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.rangeContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(this.fileSizeLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.fileSizeLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.fileSizeLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.rangeContainer, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset)
            });
            // With upload, the chain continues below the file size label: autoControlView 5 below
            // it, then the required-for-upload label, then the bottom row. That row holds
            // save-and-upload on the left, save centred and cancel on the right, all pinned to
            // mainPanel's bottom.
            if (this.isUploadAvailable)
            {
                this.mainPanel.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(this.autoControlView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.fileSizeLabel, NSLayoutAttribute.Bottom, 1, 5),
                    NSLayoutConstraint.Create(this.autoControlView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(this.autoControlView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 11),
                    NSLayoutConstraint.Create(this.autoControlView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.requiredForUploadLabel, NSLayoutAttribute.Top, 1, ConstantTable.a(99)),
                    NSLayoutConstraint.Create(this.requiredForUploadLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                    NSLayoutConstraint.Create(this.requiredForUploadLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(this.requiredForUploadLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(this.requiredForUploadLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.cancelButton, NSLayoutAttribute.Top, 1, ConstantTable.a(99)),
                    NSLayoutConstraint.Create(this.cancelButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, LayoutMetrics.PrimaryMargin),
                    NSLayoutConstraint.Create(this.cancelButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlHeight),
                    NSLayoutConstraint.Create(this.cancelButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(this.cancelButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, LayoutMetrics.PrimaryMargin),
                    NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlHeight),
                    NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.CenterX, 1, 0),
                    NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(this.saveAndUploadButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, LayoutMetrics.PrimaryMargin),
                    NSLayoutConstraint.Create(this.saveAndUploadButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlHeight),
                    NSLayoutConstraint.Create(this.saveAndUploadButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(this.saveAndUploadButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Bottom, 1, 0)
                });
                // Returning keeps the two-button layout below from also being applied, since it
                // would pin the save button's left edge as well.
                return;
            }
            // Without upload, the bottom row holds only save on the left and cancel on the right.
            this.mainPanel.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.cancelButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, LayoutMetrics.PrimaryMargin),
                NSLayoutConstraint.Create(this.cancelButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlHeight),
                NSLayoutConstraint.Create(this.cancelButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.cancelButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, LayoutMetrics.PrimaryMargin),
                NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlHeight),
                NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.saveButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.mainPanel, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        /// <summary>
        /// Places the two panels side by side in the content view. mainPanel starts at
        /// Column4Offset, has a fixed width and ends TrailingInset before componentPanel, which
        /// runs to the right edge. Both panels are inset by LeadingInset at top and bottom.
        /// </summary>
        private void ConstrainPanels()
        {
            // The upload layout has three bottom buttons, and the main panel gets 8 more points of
            // width for it. For example, the width is table value 113 plus 8 with upload and the
            // same value plus 0 without.
            int extraWidth = this.isUploadAvailable ? 8 : 0;
            this.ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.mainPanel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Left, 1, SpacingMetrics.Column4Offset),
                NSLayoutConstraint.Create(this.mainPanel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Top, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.mainPanel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.componentPanel, NSLayoutAttribute.Left, 1, -SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(this.mainPanel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Bottom, 1, -SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.mainPanel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(113) + extraWidth),
                NSLayoutConstraint.Create(this.componentPanel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Top, 1, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(this.componentPanel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.componentPanel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Bottom, 1, -SpacingMetrics.LeadingInset)
            });
        }

        /// <summary>
        /// Builds every control but places only what the factory places; AddSubviews, the Constrain
        /// methods and the bindings all rely on these fields being set here first.
        /// </summary>
        private void CreateControls()
        {
            // The content view is replaced with a themed view so the window background follows the
            // theme; later loops read its Subviews.
            this.ContentView = new ThemedView
            {
                BackgroundTheme = (ThemeArgs)ConstantTable.a(14)
            };
            // The two panels are created before any control, because the factory calls below take
            // mainPanel as their parent argument.
            this.mainPanel = new ResizableView();
            this.componentPanel = new ResizableView();
            this.folderFinderButton = ControlFactory.MakeControl<ThemedButton3>(this.disposables, this.mainPanel, ButtonDimensions.TallButtonHeight, false);
            this.folderFinderButton.IconName = "IconsImages.MoreTools_Open_alpha_216x136";
            this.folderFinderButton.ImagePosition = NSCellImagePosition.ImageLeft;
            this.folderFinderButton.ImageScaling = NSImageScale.ProportionallyUpOrDown;
            this.folderFinderButton.ImageSize = buttonContentSize;
            this.folderFinderButton.RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
            this.folderFinderButton.Alignment = NSTextAlignment.Center;
            // Upload controls are built only here and only when upload is available, which is why
            // every later use repeats this test.
            if (this.isUploadAvailable)
            {
                this.requiredForUploadLabel = ControlFactory.MakeLabel(this.disposables, this.mainPanel, false);
                this.saveAndUploadButton = ControlFactory.MakeControl<ThemedButton3>(this.disposables, this.mainPanel, ButtonDimensions.TallButtonHeight, false);
                this.saveAndUploadButton.IconName = "IconsImages.MoreTools_WaveformLibrary_alpha_216x136";
                this.saveAndUploadButton.ImagePosition = NSCellImagePosition.ImageLeft;
                this.saveAndUploadButton.ImageScaling = NSImageScale.ProportionallyUpOrDown;
                this.saveAndUploadButton.ImageSize = buttonContentSize;
                this.saveAndUploadButton.RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
                // The view locator builds a view for the child view model's runtime type and
                // passes that view model as the constructor argument. The as cast gives null if
                // the returned object is not an NSView.
                this.autoControlView = this.viewLocator.CreateView(this.viewModel.AutoControlVm.GetType(), new object[] { this.viewModel.AutoControlVm }) as NSView;
                this.disposables.Add(this.autoControlView);
            }
            this.saveButton = ControlFactory.MakeControl<ThemedButton3>(this.disposables, this.mainPanel, ButtonDimensions.TallButtonHeight, false);
            this.saveButton.IconName = "IconsImages.MoreTools_Save_alpha_216x136";
            this.saveButton.ImagePosition = NSCellImagePosition.ImageLeading;
            this.saveButton.ImageScaling = NSImageScale.ProportionallyUpOrDown;
            this.saveButton.ImageSize = buttonContentSize;
            this.saveButton.RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
            this.saveButton.Alignment = NSTextAlignment.Center;
            this.cancelButton = ControlFactory.MakeControl<ThemedButton3>(this.disposables, this.mainPanel, ButtonDimensions.TallButtonHeight, false);
            this.folderLabel = ControlFactory.MakeLabel(this.disposables, this.mainPanel, false);
            this.folderLabel.Cell.Scrollable = false;
            this.folderContainer = ControlFactory.MakeContainer(this.disposables, this.mainPanel);
            this.folderTextBox = ControlFactory.MakeDefaultTextBox(this.disposables, this.folderContainer);
            this.folderTextBox.Cell.Scrollable = true;
            this.folderTextBox.Cell.UsesSingleLineMode = true;
            this.fileNameLabel = ControlFactory.MakeLabel(this.disposables, this.mainPanel, false);
            this.fileNameLabel.Cell.Scrollable = false;
            this.fileNameContainer = ControlFactory.MakeContainer(this.disposables, this.mainPanel);
            this.fileNameTextBox = ControlFactory.MakeDefaultTextBox(this.disposables, this.fileNameContainer);
            this.fileNameTextBox.Cell.Scrollable = true;
            this.fileTypeLabel = ControlFactory.MakeLabel(this.disposables, this.mainPanel, false);
            this.fileTypeLabel.Cell.Scrollable = false;
            // The file type control is located the same way and must come back as a ThemedButton3;
            // otherwise the cast leaves the field null.
            this.fileTypeView = this.viewLocator.CreateView(this.viewModel.FileTypeVm.GetType(), new object[] { this.viewModel.FileTypeVm }) as ThemedButton3;
            this.disposables.Add(this.fileTypeView);
            this.waveformSelectionLabel = ControlFactory.MakeLabel(this.disposables, this.mainPanel, false);
            this.waveformSelectionLabel.Cell.Scrollable = false;
            // The grid is bound to the view model's SelectedRange and RangeChoices. Each choice
            // key K is localized under "LoadAndSave.SavePreference." + K. It also sets
            // TranslatesAutoresizingMaskIntoConstraints itself because it is built without a
            // parent.
            this.rangeSelector = new CollectionGridView<SaveFileProcessViewModel>(this.viewModel, vm => vm.SelectedRange, vm => vm.RangeChoices, key => "LoadAndSave.SavePreference." + key, null, default(BindingMode), true, 3, null, -1, -1)
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            this.rangeContainer = ControlFactory.MakeContainer(this.disposables, this.mainPanel);
            // Sets the starting visibility from the view model, because the
            // BufferRangeSelectorVisible binding is only attached later in BindProperties.
            this.rangeContainer.Hidden = !this.viewModel.IsBufferRangeSelectorVisible;
            this.rangeTextBox = ControlFactory.MakeDefaultTextBox(this.disposables, this.rangeContainer);
            // Styles the range box from the backing field's current value, so it has a consistent
            // editable state and theme before any binding changes it.
            this.ApplyRangeInputEnabled(this.bufferRangeInputEnabled);
            // The placeholder text is localized and kept updated by a subscription, which is
            // released with the other disposables.
            this.disposables.Add(CocoaLocalisationExtensions.Localize(this.rangeTextBox, () => this.rangeTextBox.PlaceholderString, "LoadAndSave.CustomSaveBufferRanges"));
            this.folderTextBox.Cell.Scrollable = true;
            this.fileSizeLabel = ControlFactory.MakeLabel(this.disposables, this.mainPanel, false);
            this.fileSizeLabel.Cell.Scrollable = false;
            // Only one component view is created; the return stops the test-and-measurement view
            // from also being built in automotive mode.
            if (this.viewModel.IsAutomotive)
            {
                this.CreateVehicleDetailsView();
                return;
            }
            this.CreateTestAndMeasurementView();
        }

        /// <summary>
        /// Located from the view model's test-and-measurement component; the as cast gives null if
        /// the located view is not a ResizableView.
        /// </summary>
        private void CreateTestAndMeasurementView()
        {
            this.testAndMeasurementView = this.viewLocator.CreateView(this.viewModel.TestAndMeasurementDialogComponentViewModel.GetType(), new object[] { this.viewModel.TestAndMeasurementDialogComponentViewModel }) as ResizableView;
            this.disposables.Add(this.testAndMeasurementView);
        }

        /// <summary>
        /// Located from the view model's vehicle-details view model under the same cast rule, and
        /// added to disposables with the other located views.
        /// </summary>
        private void CreateVehicleDetailsView()
        {
            this.vehicleDetailsView = this.viewLocator.CreateView(this.viewModel.VehicleDetailsPropertiesViewModelVm.GetType(), new object[] { this.viewModel.VehicleDetailsPropertiesViewModelVm }) as ResizableView;
            this.disposables.Add(this.vehicleDetailsView);
        }

        /// <summary>
        /// Must run after the controls exist, since it binds them. The window title is localized
        /// first, then controls, then properties.
        /// </summary>
        private void InitializeBindings()
        {
            this.disposables.Add(CocoaLocalisationExtensions.Localize(this, () => this.Title, "CommonTerms.Save"));
            this.BindControls();
            this.BindProperties();
            // A local event monitor receives events of the given mask for the whole application,
            // not just this window, before normal dispatch. It stays active until RemoveMonitor
            // runs.
            var keyMonitor = NSEvent.AddLocalMonitorForEventsMatchingMask((NSEventMask)ConstantTable.a(114), this.OnLocalKeyEvent);
            // Registering the removal in disposables ties the monitor's lifetime to the window's
            // Dispose.
            this.disposables.Add(Disposable.Create(() => NSEvent.RemoveMonitor(keyMonitor)));
            this.BecomeFirstResponder();
        }

        /// <summary>
        /// Localizes labels and buttons, binds each button to its view-model command, and binds the
        /// three text boxes two-way with validity borders on their containers.
        /// </summary>
        private void BindControls()
        {
            // The save-and-upload label and command are bound only when those controls exist.
            if (this.isUploadAvailable)
            {
                ControlFactory.LocalizeTextField(this.requiredForUploadLabel, "LoadAndSave.RequiredForUploadLabel", this.disposables);
                ControlFactory.LocalizeButton(this.saveAndUploadButton, "CommonTerms.SaveAndUpload", this.disposables);
                this.disposables.Add(CommandBindingExtensions.BindCommand(this.saveAndUploadButton, this.viewModel.SaveAndUpload));
            }
            ControlFactory.LocalizeButton(this.folderFinderButton, "CommonTerms.FolderFinder", this.disposables);
            this.disposables.Add(CommandBindingExtensions.BindCommand(this.folderFinderButton, this.viewModel.FolderFinder));
            ControlFactory.LocalizeButton(this.saveButton, "CommonTerms.Save", this.disposables);
            this.disposables.Add(CommandBindingExtensions.BindCommand(this.saveButton, this.viewModel.Save));
            ControlFactory.LocalizeButton(this.cancelButton, "CommonTerms.Cancel", this.disposables);
            this.disposables.Add(CommandBindingExtensions.BindCommand(this.cancelButton, this.viewModel.Cancel));
            ControlFactory.LocalizeTextField(this.folderLabel, "CommonTerms.SelectedFolderPath", this.disposables);
            ControlFactory.LocalizeTextField(this.fileNameLabel, "CommonTerms.FileName", this.disposables);
            ControlFactory.LocalizeTextField(this.fileTypeLabel, "CommonTerms.SaveProcess.FileTypeLabel", this.disposables);
            ControlFactory.LocalizeTextField(this.waveformSelectionLabel, "CommonTerms.WaveformSelection", this.disposables);
            this.disposables.Add(this.rangeSelector);
            // Seeded with the view model's value before the two-way binding is attached, so the
            // box shows the current folder from the start.
            this.folderTextBox.StringValue = this.viewModel.FolderName;
            ControlFactory.BindTextBoxTwoWay(this.viewModel, this.folderTextBox, () => this.viewModel.FolderName, () => this.viewModel.FolderName, this.disposables);
            ControlFactory.BindBorderValidity(this.viewModel, this.folderContainer, () => this.viewModel.IsFolderValid, this.disposables);
            this.fileNameTextBox.StringValue = this.viewModel.FileName;
            ControlFactory.BindTextBoxTwoWay(this.viewModel, this.fileNameTextBox, () => this.viewModel.FileName, () => this.viewModel.FileName, this.disposables);
            ControlFactory.BindBorderValidity(this.viewModel, this.fileNameContainer, () => this.viewModel.IsFileValid, this.disposables);
            // The range box gets no seed here; BindProperties assigns its starting StringValue.
            ControlFactory.BindTextBoxTwoWay(this.viewModel, this.rangeTextBox, () => this.viewModel.Range, () => this.viewModel.Range, this.disposables);
            ControlFactory.BindBorderValidity(this.viewModel, this.rangeContainer, () => this.viewModel.IsRangeValid, this.disposables);
        }

        /// <summary>
        /// Seeds each control from the view model, then attaches one-way bindings that push later
        /// view-model changes into the protected properties.
        /// </summary>
        private void BindProperties()
        {
            if (this.isUploadAvailable)
            {
                this.saveAndUploadButton.Enabled = this.viewModel.SaveAndUploadButtonEnabled;
                // This binding targets SaveAndUploadEnabled, which uses the button, so it is
                // attached only when upload is available.
                this.disposables.Add(NSObjectBindingExtensions.AttachPropertyUp<bool>(this, this.viewModel, () => this.SaveAndUploadEnabled, () => this.viewModel.SaveAndUploadButtonEnabled));
            }
            // Setting FileSize first fills both fileSizeText and the label before the binding
            // exists.
            this.FileSize = this.viewModel.FileSize;
            this.disposables.Add(NSObjectBindingExtensions.AttachPropertyUp<EngineeringNumber>(this, this.viewModel, () => this.FileSize, () => this.viewModel.FileSize));
            this.saveButton.Enabled = this.viewModel.IsSaveEnabled;
            this.disposables.Add(NSObjectBindingExtensions.AttachPropertyUp<bool>(this, this.viewModel, () => this.SaveEnabled, () => this.viewModel.IsSaveEnabled));
            this.rangeTextBox.StringValue = this.viewModel.Range;
            // BufferRangeSelectorVisible and RangeVisible both follow
            // IsBufferRangeSelectorVisible, so the range text row and the grid group show or hide
            // together.
            this.disposables.Add(NSObjectBindingExtensions.AttachPropertyUp<bool>(this, this.viewModel, () => this.BufferRangeSelectorVisible, () => this.viewModel.IsBufferRangeSelectorVisible));
            this.disposables.Add(NSObjectBindingExtensions.AttachPropertyUp<bool>(this, this.viewModel, () => this.RangeVisible, () => this.viewModel.IsBufferRangeSelectorVisible));
            this.disposables.Add(NSObjectBindingExtensions.AttachPropertyUp<bool>(this, this.viewModel, () => this.BufferRangeInputEnabled, () => this.viewModel.IsBufferRangeInputEnabled));
            // File input enabling is not stored in a property; each change of IsFileInputEnabled
            // calls SetFileInputEnabled directly.
            this.disposables.Add(ViewModelBaseExtensions.AttachMethodUp<SaveFileProcessViewModel, bool>(this.viewModel, () => this.viewModel.IsFileInputEnabled, this.SetFileInputEnabled));
        }

        /// <summary>
        /// Editable, Enabled and Selectable are always set together with the text theme, so the box
        /// never looks enabled while rejecting input, or the reverse.
        /// </summary>
        private void ApplyRangeInputEnabled(bool enabled)
        {
            if (enabled)
            {
                this.rangeTextBox.Editable = true;
                this.rangeTextBox.Enabled = true;
                this.rangeTextBox.Selectable = true;
                this.rangeTextBox.TextTheme = (ThemeArgs)ConstantTable.a(115);
                return;
            }
            this.rangeTextBox.Editable = false;
            this.rangeTextBox.Enabled = false;
            this.rangeTextBox.Selectable = false;
            this.rangeTextBox.TextTheme = (ThemeArgs)ConstantTable.a(21);
        }

        /// <summary>
        /// Enables or disables the file name and folder boxes. It also picks each container's
        /// border theme from a three-way choice.
        /// </summary>
        private void SetFileInputEnabled(bool enabled)
        {
            this.fileNameTextBox.Enabled = enabled;
            // The border theme is chosen from enabled and validity. Enabled and valid gives
            // a(102), enabled and invalid gives a(108), and disabled gives a(22) whatever the
            // validity. For example, enabled true with IsFileValid false selects a(108).
            this.fileNameContainer.BorderTheme = (ThemeArgs)(enabled ? (this.viewModel.IsFileValid ? ConstantTable.a(102) : ConstantTable.a(108)) : ConstantTable.a(22));
            this.folderTextBox.Enabled = enabled;
            this.folderContainer.BorderTheme = (ThemeArgs)(enabled ? (this.viewModel.IsFolderValid ? ConstantTable.a(102) : ConstantTable.a(108)) : ConstantTable.a(22));
        }

        /// <summary>
        /// Returning true lets the BecomeFirstResponder call in InitializeBindings make the window
        /// the first responder.
        /// </summary>
        public override bool AcceptsFirstResponder()
        {
            return true;
        }

        public override void KeyUp(NSEvent theEvent)
        {
            base.KeyUp(theEvent);
        }

        public override void KeyDown(NSEvent theEvent)
        {
            base.KeyDown(theEvent);
        }

        /// <summary>
        /// Reports every key equivalent sent to the window as handled without calling the base
        /// implementation.
        /// </summary>
        public override bool PerformKeyEquivalent(NSEvent theEvent)
        {
            return true;
        }

        /// <summary>
        /// Handles keys from the local monitor. Save or folder-finder is chosen when all bits of
        /// commandMask are set and the character matches; cancel is chosen for one key code. Every
        /// path returns the event unchanged, so normal dispatch still follows.
        /// </summary>
        private NSEvent OnLocalKeyEvent(NSEvent theEvent)
        {
            long commandMask = ConstantTable.a(116);
            // The mask test needs every bit of commandMask to be present, while extra modifiers
            // are allowed. The ignore-case compare also accepts "S" when Shift is held. When the
            // save button is disabled, the key falls through to the later checks.
            if (((long)theEvent.ModifierFlags & commandMask) == commandMask
                && theEvent.CharactersIgnoringModifiers.Equals("s", StringComparison.OrdinalIgnoreCase)
                && this.saveButton.Enabled)
            {
                this.saveButton.RaiseClicked();
                return theEvent;
            }
            // Opening the folder finder is also conditioned on the save button being enabled, not
            // on the folder button.
            if (((long)theEvent.ModifierFlags & commandMask) == commandMask
                && theEvent.CharactersIgnoringModifiers.Equals("o", StringComparison.OrdinalIgnoreCase)
                && this.saveButton.Enabled)
            {
                this.folderFinderButton.RaiseClicked();
                return theEvent;
            }
            // Checked independently of modifiers and reached only when neither shortcut above
            // matched.
            if (theEvent.KeyCode == ConstantTable.a(56))
            {
                this.cancelButton.RaiseClicked();
            }
            return theEvent;
        }

        /// <summary>
        /// On explicit disposal, the content view's direct subviews are detached before the
        /// disposables are released. The base dispose runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                NSView[] subviews = this.ContentView.Subviews;
                for (int i = 0; i < subviews.Length; i++)
                {
                    subviews[i].RemoveFromSuperview();
                }
                // Releases every control, located view, binding and the key monitor collected
                // during creation and binding.
                this.disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
