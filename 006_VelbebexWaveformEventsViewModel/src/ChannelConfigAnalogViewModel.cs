/*
 * Edits an analog channel setting. The constructor offers only channels whose IsLogicChannel is
 * false, and Commit passes the selected ChannelReference to the model through
 * WithChannelReference.
 */
using System.Linq;
using Velbebex.Interfaces.DataSources;
using Velbebex.WaveformEvents.Model.Config;

namespace Velbebex.WaveformEvents.ViewModel
{
    public class ChannelConfigAnalogViewModel : ChannelConfigViewModel
    {
        private readonly ChannelConfigAnalog _analogModel;
        public ChannelConfigAnalogViewModel(ChannelConfigAnalog model, System.Collections.Generic.IList<ISerialDataSource> availableChannels)
            :base(model)
        {
            _analogModel = model;
            AvailableChannels =
                availableChannels.Where(
                        (a) => !a.IsLogicChannel)
                    .ToList();
        }

        public override ChannelConfig Commit()
        {
            return _analogModel.WithChannelReference(ChannelReference);
        }

        public override ChannelConfigViewModel DeepCopy()
        {
            // Reuses the already filtered list, which filtering again leaves unchanged. The
            // initializer sets the selected channel after the constructor has run.
            return new ChannelConfigAnalogViewModel(_analogModel, AvailableChannels)
            {
                ChannelReference = ChannelReference
            };
        }
    }
}
