/*
 * Provides the base for channel configuration view models, along with helpers that create and
 * auto-detect them. The base constructor copies the name, the required flag and the channel
 * reference from the model. Valid and Validate report whether a required channel has a reference.
 * GetViewModels maps each model config to the view model matching its runtime type. The AutoDetect
 * extension applies the edge view model's detection sequence to any view model implementing
 * IAutoDetectSettings, using token collections that the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Interfaces;
using Velbebex.Interfaces.DataSources;
using Velbebex.WaveformEvents.Model.Config;

namespace Velbebex.WaveformEvents.ViewModel
{
    public abstract class ChannelConfigViewModel : IDeepCopy<ChannelConfigViewModel>
    {
        private readonly ChannelConfig _model;

        public IList<ISerialDataSource> AvailableChannels { get; protected set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        private readonly bool _required;
        public bool Required
        {
            get { return _required; }
        }

        private ISerialDataSource _channelReference;
        /// <summary>
        /// The property is virtual so that derived classes can react when the channel changes.
        /// </summary>
        public virtual ISerialDataSource ChannelReference
        {
            get { return _channelReference; }
            set { _channelReference = value; }
        }

        public bool IsMainChannel
        {
            get { return _model.MainChannel; }
        }

        public event System.Action<bool> ConfigurationValidated;
        public bool Valid
        {
            // A channel that is not required is always valid, and a required one becomes valid
            // once a reference is set.
            get { return !Required || ChannelReference != null; }
        }
        public void Validate()
        {
            // The handler is copied to a local so that it cannot become null between the check and
            // the call.
            var handler = ConfigurationValidated;
            if (handler == null) return;
            handler(Valid);
        }

        protected ChannelConfigViewModel(ChannelConfig model)
        {
            _model = model;
            Name = model.Name;
            _required = model.Required;
            // This assigns through the virtual property, so a derived override runs here, before
            // the derived constructor's own body.
            ChannelReference = model.Reference;
        }

        public abstract ChannelConfig Commit();
        public abstract ChannelConfigViewModel DeepCopy();
    }

    public static class ChannelConfigViewModelHelpers
    {
        public static IEnumerable<ChannelConfigViewModel> GetViewModels(this IEnumerable<ChannelConfig> input, IList<ISerialDataSource> enabledChannels, bool operatingAsCycleMeasure, Func<ISerialDataSource, DetectedSettings> autoDetect, Action<int> setBaudRate)
        {
            // Select is deferred, so each enumeration creates new view model instances. An
            // unsupported config type throws NotSupportedException only when enumeration reaches
            // it.
            return input.Select<ChannelConfig, ChannelConfigViewModel>(channelConfig =>
                {
                    if ((channelConfig as ChannelConfigEdge) != null)
                        return new ChannelConfigEdgeViewModel((ChannelConfigEdge)channelConfig, enabledChannels, operatingAsCycleMeasure, autoDetect, setBaudRate);
                    if (channelConfig is ChannelConfigAnalog)
                        return new ChannelConfigAnalogViewModel((ChannelConfigAnalog)channelConfig, enabledChannels);
                    if (channelConfig is ChannelConfigCycle)
                        return new ChannelConfigCycleViewModel((ChannelConfigCycle)channelConfig, enabledChannels, operatingAsCycleMeasure, autoDetect);
                    throw new NotSupportedException();
                });
        }

        internal static void AutoDetect(this ChannelConfigViewModel input, Func<ISerialDataSource, DetectedSettings> autoDetect, SynchronizedCollection<object> running, SynchronizedCollection<object> cancelling, Action<int> setBaudRate)
        {
            // A view model without IAutoDetectSettings is left unchanged.
            var uartVm = input as IAutoDetectSettings;

            if (uartVm == null)
                return;

            var channelConfig = input.ChannelReference;
            var channelConfigIsMainChannel = input.IsMainChannel;

            if (channelConfig == null || channelConfig.IsLogicChannel || channelConfigIsMainChannel || autoDetect == null)
                return;

            DetectedSettings result;
            // The caller owns the running and cancelling collections, so runs and cancels sharing
            // them affect one another.
            var semaphore = new object();
            running.Add(semaphore);

            uartVm.AutoDetecting.Value = true;

            try
            {
                result = autoDetect(channelConfig);
            }
            catch (OutOfMemoryException)
            {
                // The finally block runs before this return, so the token is removed and nothing
                // is applied. Other exceptions propagate after the finally block.
                return;
            }
            finally
            {
                running.Remove(semaphore);
                // The flag is recomputed from the shared count, so it stays true while another run
                // that uses the same collection is active.
                uartVm.AutoDetecting.Value = running.Count > 0;
            }

            if (cancelling.Contains(semaphore))
            {
                cancelling.Remove(semaphore);
                return;
            }

            // A run for a channel that is no longer selected must not overwrite the current values.
            if (!ReferenceEquals(channelConfig, input.ChannelReference)) return;

            // These settings are written only when the run was not cancelled and the channel is
            // still the one that was detected.
            uartVm.Threshold.Value = result.Threshold;
            uartVm.Hysteresis.Value = result.Hysteresis;

            if (!channelConfigIsMainChannel && setBaudRate != null && !double.IsNaN(result.BaudRate))
            {
                // As in the edge view model, a NaN baud rate is skipped before the cast to int.
                setBaudRate((int)result.BaudRate);
            }
        }
    }
}
