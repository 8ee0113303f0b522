/*
 * Steps the channel's resolution-enhancement index up and down through the engine's list of
 * enhancement bit counts, and shows the chosen count as text. Both steps can run only while the
 * channel is enabled. The base class rechecks them when the group's index or enabled state
 * changes.
 */
using System.Globalization;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Steps a channel's resolution enhancement through the ones the engine offers.
    /// </summary>
    public class ChannelResEnhanceOptionViewModel : ChannelOptionViewModelBase
    {
        public ChannelResEnhanceOptionViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            // With four choices the index runs from 0 to 3. Increase is allowed at 0 to 2 and
            // Decrease at 1 to 3, so the index stays inside the list.
            Increase = new ActionCommand(() => Channel.ResEnhanceIndex++, () => IsAvailable && Channel.ResEnhanceIndex < Choices - 1);
            Decrease = new ActionCommand(() => Channel.ResEnhanceIndex--, () => IsAvailable && Channel.ResEnhanceIndex > 0);
            Forward(nameof(ChannelGroupViewModel.ResEnhanceIndex), nameof(SelectedValue));
            Forward(nameof(ChannelGroupViewModel.IsEnabled), nameof(IsAvailable));
        }

        public ICommand Increase { get; }

        public ICommand Decrease { get; }

        /// <summary>
        /// The chosen enhancement, in bits.
        /// </summary>
        public string SelectedValue => Channel.Channel.ResolutionEnhancementBits[Channel.ResEnhanceIndex].ToString(CultureInfo.CurrentCulture);

        public bool IsAvailable => Channel.IsEnabled;

        public string ResEnhanceToolTipId => "Toolbars.ChannelResEnhanceOptionLabel";

        private int Choices => Channel.Channel.ResolutionEnhancementBits.Count;
    }
}
