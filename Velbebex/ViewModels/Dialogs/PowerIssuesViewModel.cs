using System.Windows.Input;
using Velbebex.Interfaces.DalDefinitions.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Tells the user of a probe's power problem; acknowledging it finishes the message.
    /// </summary>
    public class PowerIssuesViewModel : MessageViewModelBase
    {
        public PowerIssuesViewModel(ProbePowerState powerState)
        {
            PowerState = powerState;
            Acknowledge = new ActionCommand(() => Finish());
        }

        public ProbePowerState PowerState { get; }

        public ICommand Acknowledge { get; }
    }
}
