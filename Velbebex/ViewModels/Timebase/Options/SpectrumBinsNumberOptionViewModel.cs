/*
 * Steps the spectrum's bin count one choice at a time by moving the engine's SpectrumBinsIndex.
 * The base class re-reads BinsNumber and re-queries both commands whenever the timebase model
 * raises Changed.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Timebase.Options
{
    /// <summary>
    /// The spectrum's number of bins, stepped through the counts the engine offers.
    /// </summary>
    public class SpectrumBinsNumberOptionViewModel : TimebaseViewModelBase
    {
        public SpectrumBinsNumberOptionViewModel(TimebaseModel model)
            : base(model)
        {
            // Increase is enabled only below the last index. With 4 choices, index 3 disables it,
            // so the index stays inside SpectrumBinChoices.
            IncreaseCommand = new ActionCommand(() => Model.Engine.SpectrumBinsIndex++, () => Model.Engine.SpectrumBinsIndex < Model.Engine.SpectrumBinChoices.Count - 1);
            DecreaseCommand = new ActionCommand(() => Model.Engine.SpectrumBinsIndex--, () => Model.Engine.SpectrumBinsIndex > 0);
        }

        public uint BinsNumber => Model.Engine.SpectrumBins;

        public ICommand IncreaseCommand { get; }

        public ICommand DecreaseCommand { get; }
    }
}
