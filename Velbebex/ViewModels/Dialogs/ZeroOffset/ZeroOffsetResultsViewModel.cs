using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.ZeroOffset
{
    /// <summary>
    /// Tells that zeroing a channel's offset failed, naming the range the input went past when
    /// that was why, and offers to try again.
    /// </summary>
    public class ZeroOffsetResultsViewModel : MessageViewModelBase
    {
        public ZeroOffsetResultsViewModel(Range<EngineeringNumber> overrangedRange)
        {
            OverrangedRange = overrangedRange;
            Continue = new ActionCommand(() =>
            {
                IsRetry = true;
                Finish();
            });
            Cancel = new ActionCommand(Finish);
        }

        public bool IsOverrangeWarning => OverrangedRange != null;

        public Range<EngineeringNumber> OverrangedRange { get; }

        /// <summary>
        /// Tries again.
        /// </summary>
        public ICommand Continue { get; }

        public ICommand Cancel { get; }

        public bool IsRetry { get; private set; }
    }
}
