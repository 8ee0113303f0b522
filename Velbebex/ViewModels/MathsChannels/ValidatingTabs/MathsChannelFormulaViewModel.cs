/*
 * Wraps a formula entry for the channel and a set of insert sections built from the channel names
 * and that same entry, and mirrors the entry's IsFormulaValid into the tab's IsValid.
 */
using System;
using System.Collections.Generic;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.MathsChannels.FormulaEditor;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections;

namespace Velbebex.ViewModels.MathsChannels.ValidatingTabs
{
    /// <summary>
    /// The formula tab of the maths channel editor: the formula and the items that insert into
    /// it. The tab is valid while the formula is.
    /// </summary>
    public class MathsChannelFormulaViewModel : ValidatingTabViewModelBase
    {
        private readonly IDisposable changes;

        public MathsChannelFormulaViewModel(MathsChannelOptionsViewModel channel, IEnumerable<string> channelNames)
            : base("MathsChannels.Formula", "IconsImages.MathsChannels_Formula")
        {
            MathsFormulaEntryViewModel = new MathsFormulaEntryViewModel(channel);
            // The sections and the tab share one entry view model, so both work on the same
            // formula.
            InsertFormulaItemSectionsViewModel = new SectionsContainerViewModel(channelNames, MathsFormulaEntryViewModel);
            // Validity is seeded here from the formula as it stands; the attachment below copies
            // IsFormulaValid into IsValid through its callback, and its handle is released in
            // Dispose.
            IsValid = MathsFormulaEntryViewModel.IsFormulaValid;
            changes = MathsFormulaEntryViewModel.AttachMethodUp(() => MathsFormulaEntryViewModel.IsFormulaValid, valid => IsValid = valid);
        }

        public MathsFormulaEntryViewModel MathsFormulaEntryViewModel { get; }

        public SectionsContainerViewModel InsertFormulaItemSectionsViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                changes.Dispose();
            base.Dispose(disposing);
        }
    }
}
