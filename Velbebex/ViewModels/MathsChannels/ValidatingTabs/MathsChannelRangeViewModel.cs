using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MathsChannels.ValidatingTabs
{
    /// <summary>
    /// The range a maths channel is drawn over: the lower end must be below the upper; both can
    /// be reset to the engine's guess for the formula.
    /// </summary>
    public class MathsChannelRangeViewModel : ViewModelBase
    {
        private readonly MathsChannelOptionsViewModel channel;

        public MathsChannelRangeViewModel(MathsChannelOptionsViewModel channel)
        {
            this.channel = channel;
            ResetToBestGuessRangeCommand = new ActionCommand(ResetToBestGuess);
        }

        public Range<EngineeringNumber> MathsChannelRange { get; } = new Range<EngineeringNumber>(new EngineeringNumber(-1e12, EngineeringUnit.Empty), new EngineeringNumber(1e12, EngineeringUnit.Empty));

        public EngineeringNumber RangeMin
        {
            get => channel.RangeMin;
            set => Set(() => channel.RangeMin = value);
        }

        public EngineeringNumber RangeMax
        {
            get => channel.RangeMax;
            set => Set(() => channel.RangeMax = value);
        }

        public bool IsRangeMinValid => RangeMin.Value < RangeMax.Value;

        public bool IsRangeMaxValid => RangeMax.Value > RangeMin.Value;

        public ICommand ResetToBestGuessRangeCommand { get; }

        /// <summary>
        /// Sets the range the engine guesses for the channel's formula.
        /// </summary>
        public void ResetToBestGuess()
        {
            var max = MathsFormula.BestGuessRangeMax(channel.Formula);
            RangeMin = new EngineeringNumber(-max, EngineeringUnit.Empty);
            RangeMax = new EngineeringNumber(max, EngineeringUnit.Empty);
        }

        private void Set(Action set, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            set();
            RaisePropertyChanged(propertyName);
            RaisePropertyChanged(nameof(IsRangeMinValid));
            RaisePropertyChanged(nameof(IsRangeMaxValid));
        }
    }
}
