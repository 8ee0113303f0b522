/*
 * Zero first asks for confirmation in a modal dialog, then asks the channel to measure its zero
 * offset at the current analog offset. After a failure the user may choose to retry, which repeats
 * the measurement. A successful measurement marks the zero offset active, and Reset only clears
 * that flag. Zero can run only while the channel is enabled.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs.ZeroOffset;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Zeroes a channel's offset once the user confirms the input is shorted, and tells when the
    /// device could not measure it, offering to try again; Reset drops the zeroing.
    /// </summary>
    public class ChannelZeroOffsetViewModel : ChannelOptionViewModelBase
    {
        public ChannelZeroOffsetViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            Zero = new ActionCommand(ZeroOffset, () => Channel.IsEnabled);
            Reset = new ActionCommand(() => Channel.IsZeroOffsetActive = false);
        }

        public ICommand Zero { get; }

        public ICommand Reset { get; }

        public string ZeroOffsetToolTipId => "Toolbars.ZeroChannelOffsetsLabel";

        private void ZeroOffset()
        {
            // The dialog service is taken from the container each time the command runs.
            var dialogs = VelbebexIoC.Default.Resolve<IDialogService>();
            var confirmation = new ZeroOffsetConfirmationViewModel(Channel.ChannelName);
            dialogs.ShowModal(confirmation);
            if (!confirmation.IsConfirmed)
                return;
            // The loop ends on a successful measurement, or when the results dialog is closed
            // without asking to retry; each failure shows a new results dialog for the current
            // range.
            while (true)
            {
                if (Channel.Channel.TryMeasureZeroOffset(Channel.AnalogOffset.Value, out _))
                {
                    Channel.IsZeroOffsetActive = true;
                    return;
                }
                var results = new ZeroOffsetResultsViewModel(Channel.CurrentRange);
                dialogs.ShowModal(results);
                if (!results.IsRetry)
                    return;
            }
        }
    }
}
