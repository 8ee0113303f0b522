using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.ZeroOffset
{
    /// <summary>
    /// Asks the user to short the channel's input before its offset is zeroed.
    /// </summary>
    public class ZeroOffsetConfirmationViewModel : MessageViewModelBase
    {
        public ZeroOffsetConfirmationViewModel(string channelName)
        {
            ChannelName = channelName;
            Continue = new ActionCommand(() =>
            {
                IsConfirmed = true;
                Finish();
            });
            Cancel = new ActionCommand(Finish);
        }

        public string ChannelName { get; }

        public ICommand Continue { get; }

        public ICommand Cancel { get; }

        /// <summary>
        /// Whether the user chose to go on.
        /// </summary>
        public bool IsConfirmed { get; private set; }
    }
}
