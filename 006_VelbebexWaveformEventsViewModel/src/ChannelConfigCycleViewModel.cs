/*
 * Edits a cycle-measurement channel setting. Threshold and hysteresis are observable values seeded
 * from the model, and Commit writes them, the rise/fall setting and the selected channel back
 * through the model's With methods. Each ChannelReference assignment starts AutoDetectThread on a
 * task, which may write detected threshold and hysteresis values. Each run's token in a shared
 * synchronized collection drives AutoDetecting and lets CancelAutoDetecting drop in-flight
 * results.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velbebex.Interfaces.DataSources;

namespace Velbebex.WaveformEvents.ViewModel
{
    using Velbebex.WaveformEvents.Model.Config;
    using System;

    public class ChannelConfigCycleViewModel
        : ChannelConfigViewModel
    {
        #region Fields

        public bool IsDeepMeasure;
        /// <summary>
        /// The measure cycle model.
        /// </summary>
        private readonly ChannelConfigCycle _channelCycle;

        /// <summary>
        /// The execute auto detect.
        /// </summary>
        private readonly Func<ISerialDataSource, DetectedSettings> _executeAutoDetect;

        /// <summary>
        /// Both collections hold per-run tokens and are modified from background tasks. The first
        /// holds runs still detecting; the second holds runs whose result must be discarded.
        /// </summary>
        private readonly SynchronizedCollection<object> _autoDetectingInstances;
        private readonly SynchronizedCollection<object> _cancelledInstances;

        private readonly ChangeNotifyingValue<bool> _autoDetecting;
        /// <summary>
        /// The _supress auto detect.
        /// </summary>
        private bool _supressAutoDetect;

        /// <summary>
        /// The threshold.
        /// </summary>
        private readonly ChangeNotifyingValue<float> _threshold;

        /// <summary>
        /// The hysteresis.
        /// </summary>
        private readonly ChangeNotifyingValue<float> _hysteresis;

        private RiseFallThreshold _riseFallThreshold;


        #endregion

        #region Constructor

        public ChangeNotifyingValue<bool> AutoDetecting
        {
            get
            {
                return _autoDetecting;
            }
        }

        public bool ThresholdsEnabled 
        { 
            get 
            {
                // True only when a channel is selected and it is not a logic channel; with no
                // channel selected, thresholds are disabled.
                return ChannelReference == null ? false : ChannelReference.IsLogicChannel == false;
            } 
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelConfigCycleViewModel" /> class.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <param name="availableChannels">
        /// The available channels.
        /// </param>
        /// <param name="autoDetectFunction">
        /// The auto detect function.
        /// </param>
        public ChannelConfigCycleViewModel(ChannelConfigCycle model, IList<ISerialDataSource> availableChannels, bool isDeepMeasure, Func<ISerialDataSource, DetectedSettings> autoDetectFunction = null)
            : base(model)
        {
            _autoDetectingInstances = new SynchronizedCollection<object>();
            _cancelledInstances = new SynchronizedCollection<object>();
            IsDeepMeasure = isDeepMeasure;
            _channelCycle = model;
            _threshold = new ChangeNotifyingValue<float>(_channelCycle.Threshold);
            // Because it starts suppressed, no assignment auto-detects until other code sets
            // SupressAutoDetect to false; nothing in this class clears it.
            SupressAutoDetect = true;
            AvailableChannels = availableChannels;
            _executeAutoDetect = autoDetectFunction;
            _hysteresis = new ChangeNotifyingValue<float>(_channelCycle.Hysteresis);
            _autoDetecting = new ChangeNotifyingValue<bool>(false);
            RiseFallThreshold = _channelCycle.RiseFallThreshold;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether supress auto detect.
        /// </summary>
        public bool SupressAutoDetect
        {
            get
            {
                return _supressAutoDetect;
            }
            set
            {
                _supressAutoDetect = value;
            }
        }

        /// <summary>
        /// Gets the threshold.
        /// </summary>
        public ChangeNotifyingValue<float> Threshold
        {
            get
            {
                return _threshold;
            }
        }

        /// <summary>
        /// Gets the hysteresis.
        /// </summary>
        public ChangeNotifyingValue<float> Hysteresis
        {
            get
            {
                return _hysteresis;
            }
        }

        public RiseFallThreshold RiseFallThreshold
        {
            get
            {
                return _riseFallThreshold;
            }
            set
            {
                _riseFallThreshold = value;
            }
        }

        public override ISerialDataSource ChannelReference
        {
            set
            {
                base.ChannelReference = value;
                // A task starts on every assignment, even of the same channel, and only after the
                // base setter has stored the value.
                Task.Factory.StartNew(AutoDetectThread);    
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// The commit.
        /// </summary>
        /// <returns>
        /// The <see cref="ChannelConfig"/>.
        /// </returns>
        public override ChannelConfig Commit()
        {
            return _channelCycle.WithChannelReference(ChannelReference).WithThreshold(Threshold.Value).WithHysteresis(Hysteresis.Value).WithRiseFallThreshold(RiseFallThreshold);
        }

        public override ChannelConfigViewModel DeepCopy()
        {
            // Threshold and Hysteresis have no setters, so these nested initializers assign Value
            // on the instances the constructor created. The copy gets no detect function and
            // starts suppressed, so its ChannelReference assignment starts a task that returns at
            // once.
            return new ChannelConfigCycleViewModel(_channelCycle, AvailableChannels, IsDeepMeasure)
            {
                Threshold =
                {
                    Value = Threshold.Value
                },
                Hysteresis =
                {
                    Value = Hysteresis.Value
                },
                  IsDeepMeasure = IsDeepMeasure,
                  RiseFallThreshold = RiseFallThreshold,
                  ChannelReference = ChannelReference
            };
        }

        /// <summary>
        /// The auto detect thread.
        /// </summary>
        private void AutoDetectThread()
        {
            if (SupressAutoDetect)
            {
                return;
            }
            // A logic channel is auto-detected only when the model's MainChannel is true.
            if (_executeAutoDetect == null || ChannelReference == null || (ChannelReference.IsLogicChannel == true && _channelCycle.MainChannel == false))
            {
                return;
            }
            // A fresh object per run gives that run an identity, which Contains and Remove match
            // by reference.
            var me = new object();
            _autoDetectingInstances.Add(me);
            AutoDetecting.Value = true;
            DetectedSettings detectedSettings;
            // Reading ChannelReference once keeps detection and the later staleness check on the
            // same channel, even if the selection changes mid-run.
            var channel = ChannelReference;
            try
            {
                detectedSettings = _executeAutoDetect(channel);
            }
            finally
            {
                _autoDetectingInstances.Remove(me);
                // Recomputed rather than cleared because other runs may still be active: with runs
                // A and B in flight, A finishing leaves a count of 1 and AutoDetecting stays true.
                // This also runs if detection throws.
                AutoDetecting.Value = _autoDetectingInstances.Count > 0;
            }
                        
            // A run marked by CancelAutoDetecting drops its result and removes its own mark.
            if(_cancelledInstances.Contains(me))
            {
                _cancelledInstances.Remove(me);
                return;
            }

            // A run for a channel that is no longer selected must not overwrite the current values.
            if (!ReferenceEquals(channel, ChannelReference)) return;

            // These assignments raise Changing and Changed on the background task's thread.
            Threshold.Value = detectedSettings.Threshold;
            Hysteresis.Value = detectedSettings.Hysteresis;
        }

        public void CancelAutoDetecting()
        {
            object[] detectingInstances;
            // Holding SyncRoot while copying stops other runs from adding or removing tokens
            // during enumeration.
            lock (_autoDetectingInstances.SyncRoot)
            {
                detectingInstances = _autoDetectingInstances.ToArray();
            }

            for (int i = 0; i < detectingInstances.Length; i++)
            {
                _cancelledInstances.Add(detectingInstances[i]);
            }

            // Cleared at once; cancelled runs that finish later recompute it from the tokens that
            // remain.
            AutoDetecting.Value = false;
        }
        #endregion
    }
}
