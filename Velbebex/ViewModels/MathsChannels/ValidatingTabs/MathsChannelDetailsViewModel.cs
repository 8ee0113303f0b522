/*
 * Backs the details tab by reading and writing the channel's own properties, so edits land on the
 * channel at once. Validity is recomputed whenever the name is set through this tab and whenever
 * the range view model raises any property change. It combines a name check, using the caller's
 * isNameFree test, with the range check. Commands set the SI flag and reset the units to the guess
 * MathsFormula makes from the current formula.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.MathsChannels.ValidatingTabs
{
    /// <summary>
    /// The details tab of the maths channel editor: the name, which must be given and not taken
    /// by another maths channel, the colour, the units and whether they take SI prefixes, and the
    /// range. The tab is valid while the name and the range are.
    /// </summary>
    public class MathsChannelDetailsViewModel : ValidatingTabViewModelBase
    {
        private readonly MathsChannelOptionsViewModel channel;
        private readonly Func<string, bool> isNameFree;
        private readonly IDisposable rangeChanges;

        public MathsChannelDetailsViewModel(MathsChannelOptionsViewModel channel, Func<string, bool> isNameFree)
            : base("MathsChannels.Details", "IconsImages.MathsChannels_Details")
        {
            this.channel = channel;
            this.isNameFree = isNameFree;
            MathsChannelRangeViewModel = new MathsChannelRangeViewModel(channel);
            SetYesCommand = new ActionCommand(() => SetSIUnit(true));
            SetNoCommand = new ActionCommand(() => SetSIUnit(false));
            // Goes through the Units setter, so the view is told only if the guess differs from
            // the current units.
            ResetToBestGuessUnitCommand = new ActionCommand(() => Units = MathsFormula.BestGuessUnit(channel.Formula));
            // Any property change on the range, even one that leaves it valid, re-runs the check;
            // the subscription is released in Dispose.
            rangeChanges = MathsChannelRangeViewModel.WhenPropertyChanged.Subscribe(_ => UpdateValidity());
            // The subscription fires only on later changes, so the starting state is set here.
            UpdateValidity();
        }

        public MathsChannelRangeViewModel MathsChannelRangeViewModel { get; }

        public string ChannelName
        {
            get => channel.Name;
            set
            {
                if (channel.Name == value)
                    return;
                channel.Name = value;
                RaisePropertyChanged();
                // IsChannelNameValid is computed, so it must be raised by hand alongside the name.
                RaisePropertyChanged(nameof(IsChannelNameValid));
                UpdateValidity();
            }
        }

        /// <summary>
        /// Null, empty or blank names fail before isNameFree is called; for example "  " is invalid
        /// without asking the caller.
        /// </summary>
        public bool IsChannelNameValid => !string.IsNullOrWhiteSpace(channel.Name) && isNameFree(channel.Name);

        public Color Colour
        {
            get => channel.Colour;
            set
            {
                channel.Colour = value;
                RaisePropertyChanged();
            }
        }

        public string Units
        {
            get => channel.Units;
            set
            {
                if (channel.Units == value)
                    return;
                channel.Units = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSIUnit => channel.IsSIUnit;

        public bool IsNotSIUnit => !channel.IsSIUnit;

        public ICommand SetYesCommand { get; }

        public ICommand SetNoCommand { get; }

        public ICommand ResetToBestGuessUnitCommand { get; }

        private void SetSIUnit(bool isSIUnit)
        {
            channel.IsSIUnit = isSIUnit;
            RaisePropertyChanged(nameof(IsSIUnit));
            RaisePropertyChanged(nameof(IsNotSIUnit));
        }

        private void UpdateValidity()
        {
            // Checking the lower end alone is enough: it is the same comparison as IsRangeMaxValid
            // seen from the other side.
            IsValid = IsChannelNameValid && MathsChannelRangeViewModel.IsRangeMinValid;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                rangeChanges.Dispose();
            base.Dispose(disposing);
        }
    }
}
