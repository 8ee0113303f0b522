using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>
    /// The time per division from which the device streams; Increase and Decrease step it through
    /// the device's times per division.
    /// </summary>
    public class TimebaseStreamingTransitionViewModel : TimebaseViewModelBase
    {
        public TimebaseStreamingTransitionViewModel(TimebaseModel model)
            : base(model)
        {
            Increase = new ActionCommand(() => Model.Engine.StreamingTransitionIndex++, () => Model.Engine.StreamingTransitionIndex < Model.Choices.Count - 1);
            Decrease = new ActionCommand(() => Model.Engine.StreamingTransitionIndex--, () => Model.Engine.StreamingTransitionIndex > 0);
        }

        public EngineeringNumber SelectedValue => Model.Choices[Model.Engine.StreamingTransitionIndex];

        public string SampleModeToolTipId => "ContextHelp.StreamTransition";

        public ICommand Increase { get; }

        public ICommand Decrease { get; }
    }
}
