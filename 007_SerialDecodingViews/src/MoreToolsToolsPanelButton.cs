/*
 * Declares the More Tools entries as small view classes, most of which differ only in the view
 * model type, localization key and icon name they pass on. Subclasses of MoreToolsItem are toolbar
 * entries: each also passes two further values to its base and calls Invalidate on its view model
 * once the base constructor has run. Subclasses of ToolsPanelItemView are panel entries that pass
 * just the view model, key and icon, and take their image-above-text, extra-small-font styling
 * from that base. MoreToolsToolsPanelView is the exception, deriving from InfoButtonView and
 * binding its own command.
 */
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace SerialDecodingViews
{
    /// <summary>
    /// Toolbar entry for ChannelLabelsToolbarViewModel; its label key is the tool window title key,
    /// the same one ChannelLabelsToolsPanelView uses.
    /// </summary>
    public class ChannelLabelsToolbarView : MoreToolsItem
    {
        private const string localizedtext = "ChannelLabels.ChannelLabelsToolWindowTitle";
        private const string imagename = "IconsImages.MoreTools_ChannelLabels_alpha_216x88";
        public ChannelLabelsToolbarView(Velbebex.ViewModels.MoreTools.Toolbar.ChannelLabelsToolbarViewModel vm) : base(vm, localizedtext, imagename, kSidePanelFontSize,kToolbarHeight)
        {
            // Runs after the base constructor has finished, so the base already holds this view
            // model, key and icon when Invalidate is called.
            vm.Invalidate();
        }        
    }

    /// <summary>
    /// Toolbar entry whose label key comes from the VehicleDetails group rather than the Toolbars
    /// group used by most entries here.
    /// </summary>
    public class VehicleDetailsToolbarView : MoreToolsItem
    {
        private const string localizedtext = "VehicleDetails.VehicleDetails";
        private const string imagename = "IconsImages.MoreTools_VehicleDetails_alpha_216x88";
        public VehicleDetailsToolbarView(Velbebex.ViewModels.MoreTools.Toolbar.VehicleDetailsToolbarViewModel vm) : base(vm, localizedtext, imagename,kSidePanelFontSize,kToolbarHeight)
        {
            vm.Invalidate();
        }

    }

    /// <summary>
    /// Toolbar entry that passes kSidePanelFontSize and kToolbarHeight to the base unchanged, like
    /// most of its siblings.
    /// </summary>
    public class ConnectDetectToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.ConnectDetect.Label";
        private const string imagename = "IconsImages.MoreTools_ConnectDetect_alpha_216x88";
        public ConnectDetectToolbarView(Velbebex.ViewModels.MoreTools.Toolbar.ConnectDetectToolbarViewModel vm) : base(vm, localizedtext, imagename, kSidePanelFontSize, kToolbarHeight)
        {
            vm.Invalidate();
        }

    }

    public class FullscreenModeToolbarView : MoreToolsItem
    {
        private const string localizedtext = "Toolbars.FullscreenMode.Label";
        private const string imagename = "IconsImages.MoreTools_FullscreenMode_alpha_216x88";
        /// <summary>
        /// Passes ConstantTable.GetFloat(57) as the fourth base argument, where most toolbar
        /// entries here pass kSidePanelFontSize; the last argument is still kToolbarHeight.
        /// </summary>
        public FullscreenModeToolbarView(FullscreenModeToolbarViewModel vm) : base(vm, localizedtext, imagename, ConstantTable.GetFloat(57), kToolbarHeight)
        {
            vm.Invalidate();
        }

    }

    /// <summary>
    /// The only ToolsPanelItemView subclass here that changes a property after its base constructor
    /// has run.
    /// </summary>
    public class InstrumentsToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.Instruments.Label";
        private const string imagename = "IconsImages.MoreTools_Instruments_alpha_216x88";
        public InstrumentsToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.InstrumentsToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
            // Set after the base constructor, so the image set up there is shown.
            ShowsImage = true;
        }
    }

    /// <summary>
    /// Panel entry for AboutToolsPanelViewModel; all button setup comes from ToolsPanelItemView and
    /// its base.
    /// </summary>
    public class AboutToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.About.Label";
        private const string imagename = "IconsImages.MoreTools_AboutGarraRio_alpha_216x88";
        public AboutToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.AboutToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel entry with an empty constructor body: the key and icon constants are the only things
    /// it adds to ToolsPanelItemView.
    /// </summary>
    public class AutoSetupToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.AutoSetup.Label";
        private const string imagename = "IconsImages.MoreTools_AutoSetup_alpha_216x88";
        public AutoSetupToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.AutoSetupToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Unlike the toolbar entries, this panel entry's constructor makes no Invalidate call on its
    /// view model.
    /// </summary>
    public class ConnectDeviceToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.ConnectDevice.Label";
        private const string imagename = "IconsImages.MoreTools_ConnectDevice_alpha_216x88";
        public ConnectDeviceToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.ConnectDeviceToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Beyond its text key and icon, everything specific to this entry lives in the
    /// CopyAsImageToolsPanelViewModel passed to the base.
    /// </summary>
    public class CopyAsImageToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.CopyAsImage.Label";
        private const string imagename = "IconsImages.MoreTools_CopyAsImage_alpha_216x88";

        public CopyAsImageToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.CopyAsImageToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel entry paired with CopyAsImageToolsPanelView; the two differ only in view model type,
    /// key and icon.
    /// </summary>
    public class CopyAsTextToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.CopyAsText.Label";
        private const string imagename = "IconsImages.MoreTools_CopyAsText_alpha_216x88";
        public CopyAsTextToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.CopyAsTextToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel entry for GuidedTestsToolsPanelViewModel with the standard ToolsPanelItemView styling.
    /// </summary>
    public class GuidedTestsToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.GuidedTests.Label";
        private const string imagename = "IconsImages.MoreTools_GuidedTests_alpha_216x88";
        public GuidedTestsToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.GuidedTestsToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel entry for HelpToolsPanelViewModel; no extra setup beyond the base.
    /// </summary>
    public class HelpToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.Help.Label";
        private const string imagename = "IconsImages.MoreTools_Help_alpha_216x88";
        public HelpToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.HelpToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel entry for MasksToolsPanelViewModel; no extra setup beyond the base.
    /// </summary>
    public class MasksToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.Masks.Label";
        private const string imagename = "IconsImages.MoreTools_Masks_alpha_216x88";
        public MasksToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.MasksToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel entry for MathChannelsToolsPanelViewModel; the key and icon strings are spelled
    /// independently, so each must match its own resource.
    /// </summary>
    public class MathChannelsToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.MathChannels.Label";
        private const string imagename = "IconsImages.MoreTools_MathsChannels_alpha_216x88";
        public MathChannelsToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.MathChannelsToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel entry for MeasurementsToolsPanelViewModel; no extra setup beyond the base.
    /// </summary>
    public class MeasurementsToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.Measurements.Label";
        private const string imagename = "IconsImages.MoreTools_Measurements_alpha_216x88";
        public MeasurementsToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.MeasurementsToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel entry that skips ToolsPanelItemView and derives from InfoButtonView, passing an extra
    /// IconsImages.BetaIcon_216x88 image, kSidePanelButtonWidth and kSidePanelFontSize, and wiring
    /// the view model's ShowPanel command itself.
    /// </summary>
    public class MoreToolsToolsPanelView : InfoButtonView
    {
        private const string localizedtext = "Toolbars.MoreTools.Label";
        private const string imagename = "IconsImages.MoreTools_More_alpha_216x88";

        /// <summary>
        /// Holds the command binding so Dispose can release it.
        /// </summary>
        private System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();

        public MoreToolsToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.MoreToolsToolsPanelViewModel viewModel)
            : base(localizedtext, imagename, "IconsImages.BetaIcon_216x88", kSidePanelButtonWidth, kSidePanelFontSize)
        {
            // BindCommand returns a disposable; keeping it here is what lets Dispose detach the
            // button from ShowPanel.
            _disposables.Add(CommandBindingExtensions.BindCommand(button, viewModel.ShowPanel));

            // Repeats the styling that ToolsPanelItemView applies, because this class does not
            // derive from it.
            button.ImagePosition = NSCellImagePosition.ImageAbove;
            button.Font = AppFonts.SystemFontExtraSmall;
            // Called last, after the command binding and styling are in place.
            viewModel.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the command binding only on explicit disposal; the base is disposed in
                // either case.
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Shares its key and icon with NotesToolbarView; the two differ in base class and in taking no
    /// size values.
    /// </summary>
    public class NotesToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.Notes.Label";
        private const string imagename = "IconsImages.MoreTools_Notes_alpha_216x88";
        public NotesToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.NotesToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Uses Toolbars.OpenMenuLabel, the same key as OpenDialogToolbarView, although its class and
    /// view model names say OpenFile.
    /// </summary>
    public class OpenFileToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.OpenMenuLabel";
        private const string imagename = "IconsImages.MoreTools_Open_alpha_216x88";
        public OpenFileToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.OpenFileToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel counterpart of PrintToolbarView, with the same key and icon.
    /// </summary>
    public class PrintToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.Print.Label";
        private const string imagename = "IconsImages.MoreTools_Print_alpha_216x88";

        public PrintToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.PrintToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Its key is the singular Toolbars.ReferenceWaveform.Label, matching
    /// ReferenceWaveformToolbarView.
    /// </summary>
    public class ReferenceWaveformsToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.ReferenceWaveform.Label";
        private const string imagename = "IconsImages.MoreTools_ReferenceWaveforms_alpha_216x88";
        public ReferenceWaveformsToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.ReferenceWaveformsToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Uses the shortened key Toolbars.ResetConfig.Label, the same one
    /// ResetConfigurationToolbarView uses.
    /// </summary>
    public class ResetConfigurationToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.ResetConfig.Label";
        private const string imagename = "IconsImages.MoreTools_ResetConfiguration_alpha_216x88";
        public ResetConfigurationToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.ResetConfigurationToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Its label key is Toolbars.SaveDialog.Label, matching SaveDialogToolbarView rather than this
    /// class's SaveFile name.
    /// </summary>
    public class SaveFileToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.SaveDialog.Label";
        private const string imagename = "IconsImages.MoreTools_Save_alpha_216x88";
        public SaveFileToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.SaveFileToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel counterpart of SendFeedbackToolbarView, with the same key and icon.
    /// </summary>
    public class SendFeedbackToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.SendFeedback.Label";
        private const string imagename = "IconsImages.MoreTools_SendFeedback_alpha_216x88";
        public SendFeedbackToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.SendFeedbackToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel counterpart of SerialDecodingToolbarView, with the same key and icon.
    /// </summary>
    public class SerialDecodingToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.SerialDecoding.Label";
        private const string imagename = "IconsImages.MoreTools_SerialDecoding_alpha_216x88";
        public SerialDecodingToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.SerialDecodingToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel counterpart of SettingsToolbarView, with the same key and icon.
    /// </summary>
    public class SettingsToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.Settings.Label";
        private const string imagename = "IconsImages.MoreTools_Settings_alpha_216x88";
        public SettingsToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.SettingsToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel counterpart of WaveformLibraryToolbarView, with the same key and icon.
    /// </summary>
    public class WaveformLibraryToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.WaveformLibrary.Label";
        private const string imagename = "IconsImages.MoreTools_WaveformLibrary_alpha_216x88";
        public WaveformLibraryToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.WaveformLibraryToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Declares the key and icon as constants, which ViewportsToolbarView writes inline.
    /// </summary>
    public class ViewportsToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.Viewports.Label";
        private const string imagename = "IconsImages.MoreTools_Viewports_alpha_216x88";
        public ViewportsToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.ViewportsToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel counterpart of RulersToolbarView, with the same key and icon.
    /// </summary>
    public class RulersToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "Toolbars.Rulers.Label";
        private const string imagename = "IconsImages.MoreTools_Ruler_alpha_216x88";
        public RulersToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.RulersToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }

    /// <summary>
    /// Panel counterpart of ChannelLabelsToolbarView; it gets no size values and makes no
    /// Invalidate call.
    /// </summary>
    public class ChannelLabelsToolsPanelView : ToolsPanelItemView
    {
        private const string localizedtext = "ChannelLabels.ChannelLabelsToolWindowTitle";
        private const string imagename = "IconsImages.MoreTools_ChannelLabels_alpha_216x88";
        public ChannelLabelsToolsPanelView(Velbebex.ViewModels.MoreTools.ToolsPanel.ChannelLabelsToolsPanelViewModel viewModel) : base(viewModel, localizedtext, imagename)
        {
        }
    }
}
