using Velbebex.Common.Types.Engineering;

namespace Velbebex.ViewModels.Timebase.Options
{
    /// <summary>
    /// The sample interval the device uses for the current timebase.
    /// </summary>
    public class TimebaseCurrentSettingsInfoViewModel : TimebaseViewModelBase
    {
        public TimebaseCurrentSettingsInfoViewModel(TimebaseModel model)
            : base(model)
        {
        }

        public EngineeringNumber SampleInterval => TimebaseModel.Seconds(Model.Engine.SampleInterval);
    }
}
