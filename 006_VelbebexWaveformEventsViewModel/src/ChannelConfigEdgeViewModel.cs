/*
 * Edits an edge-type channel configuration. It keeps editable threshold, hysteresis and invert
 * values taken from the model, and Commit turns them back into a model. Setting ChannelReference
 * starts an auto-detect run on a separate task. That run calls the supplied detection function
 * and, unless it was cancelled or the channel changed meanwhile, writes the detected threshold and
 * hysteresis and passes on the baud rate. Runs and CancelAutoDetecting share the _running and
 * _cancelling collections: each run registers a token, and a cancel marks every current token so
 * its result is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velbebex.Interfaces.DataSources;
using Velbebex.WaveformEvents.Model.Config;

namespace Velbebex.WaveformEvents.ViewModel
{
    public class ChannelConfigEdgeViewModel : ChannelConfigViewModel
    {
        private readonly ChannelConfigEdge _model;
        private readonly bool _operatingAsCycleMeasure;
        private readonly Func<ISerialDataSource, DetectedSettings> _autoDetectFunction;
        private readonly Action<int> _setBaudRateFunction;

        /// <summary>
        /// Holds the tokens that CancelAutoDetecting has marked. A run that finds its token here
        /// when it finishes removes the token and discards its result.
        /// </summary>
        private readonly SynchronizedCollection<object> _cancelling = new SynchronizedCollection<object>();
        /// <summary>
        /// Holds the tokens of runs whose detection function is still executing. After each run
        /// ends, the count left here decides the AutoDetecting value.
        /// </summary>
        private readonly SynchronizedCollection<object> _running = new SynchronizedCollection<object>();

        /// <summary>
        /// The constructor sets this to true, so a run that reads it while it is true returns
        /// before detecting.
        /// </summary>
        private bool _supressAutoDetect = false;
        public bool SupressAutoDetect
        {
            get { return _supressAutoDetect; }
            set { _supressAutoDetect = value; }
        }

        private bool _invert = false;
        public bool Invert
        {
            get { return _invert; }
            set { _invert = value; }
        }

        private readonly ChangeNotifyingValue<float> _threshold;
        public ChangeNotifyingValue<float> Threshold
        {
            get { return _threshold; }
        }

        private readonly ChangeNotifyingValue<float> _hysteresis;
        public ChangeNotifyingValue<float> Hysteresis
        {
            get { return _hysteresis; }
        }

        private readonly ChangeNotifyingValue<bool> _autoDetecting;
        public ChangeNotifyingValue<bool> AutoDetecting
        {
            get { return _autoDetecting; }
        }

        /// <summary>
        /// Threshold and hysteresis only apply to a selected channel that is not a logic channel.
        /// </summary>
        public bool ThresholdsEnabled
        {
            get { return ChannelReference != null && ChannelReference.IsLogicChannel == false; }
        }

        public override ISerialDataSource ChannelReference
        {
            set
            {
                base.ChannelReference = value;
                // The setter returns without waiting for detection, and any results are written
                // later from the task.
                Task.Factory.StartNew(AutoDetect);
            }
        }

        private void AutoDetect()
        {
            if (_autoDetectFunction == null) return;

            // The reference is read once here so that, after detection, it can be compared with
            // the current reference to tell whether the channel changed.
            var connector = ChannelReference;
            if (connector == null) return;

            var supressAutoDetect = SupressAutoDetect;
            if (supressAutoDetect) return;

            if (connector.IsLogicChannel || _model.MainChannel)
            {
                return;
            }

            DetectedSettings result;
            // A fresh object serves as this run's unique token in the shared collections.
            var sempahore = new object();
            _running.Add(sempahore);

            AutoDetecting.Value = true;

            try
            {
                result = _autoDetectFunction(connector);
            }
            finally
            {
                _running.Remove(sempahore);
                // Other runs may still be active, so the flag is recomputed rather than cleared.
                // For example, with two overlapping runs, the first to finish leaves a count of 1
                // and the flag stays true.
                AutoDetecting.Value = _running.Count > 0;
            }

            // If the detection function throws, the finally block has already removed the token,
            // and the exception ends the task with nothing written.
            if (_cancelling.Contains(sempahore))
            {
                _cancelling.Remove(sempahore);
                return;
            }

            // A run for a channel that is no longer selected must not overwrite the current values.
            if (!ReferenceEquals(connector, ChannelReference)) return;

            Threshold.Value = result.Threshold;
            Hysteresis.Value = result.Hysteresis;

            // The baud rate is passed on only when it is a number. The cast truncates toward zero,
            // so 9600.7 becomes 9600.
            if (!_model.MainChannel && _setBaudRateFunction != null)
            {
                if (!float.IsNaN(result.BaudRate))
                {
                    _setBaudRateFunction((int)result.BaudRate);
                }
            }
        }

        public bool OperatingAsCycleMeasure
        {
            get { return _operatingAsCycleMeasure; }
        }

        public ChannelConfigEdgeViewModel(
            ChannelConfigEdge model,
            IList<ISerialDataSource> availableChannels,
            bool operatingAsCycleMeasure,
            Func<ISerialDataSource, DetectedSettings> autoDetectFunction = null,
            Action<int> setBaudRateFunction = null) : base(model)
        {
            // Auto-detect stays off until a caller sets SupressAutoDetect to false.
            SupressAutoDetect = true;
            _operatingAsCycleMeasure = operatingAsCycleMeasure;
            AvailableChannels = availableChannels;
            _autoDetectFunction = autoDetectFunction;
            _setBaudRateFunction = setBaudRateFunction;

            _threshold = new ChangeNotifyingValue<float>(model.Threshold);
            _hysteresis = new ChangeNotifyingValue<float>(model.Hysteresis);
            Invert = model.Invert;
            _model = model;
            _autoDetecting = new ChangeNotifyingValue<bool>(false);
        }

        public void CancelAutoDetecting()
        {
            object[] copy;
            // The collection is enumerated for ToArray, so the lock keeps runs from adding or
            // removing tokens during the copy.
            lock (_running.SyncRoot)
            {
                copy = _running.ToArray();
            }

            foreach (var operation in copy)
            {
                _cancelling.Add(operation);
            }

            // Detection functions keep executing after a cancel, and only their results are
            // dropped. When they finish, the finally block recomputes the flag from the tokens
            // still running.
            AutoDetecting.Value = false;
        }

        public override ChannelConfig Commit()
        {
            // The result is built by chaining With calls on the original model, so only these four
            // values come from the view model.
            return _model
                .WithChannelReference(ChannelReference)
                .WithThreshold(Threshold.Value)
                .WithHysteresis(Hysteresis.Value)
                .WithInvert(Invert);
        }

        public override ChannelConfigViewModel DeepCopy()
        {
            // The copy gets no detection function, so setting ChannelReference in the initializer
            // starts a task that returns at once, and the copy never auto-detects.
            return new ChannelConfigEdgeViewModel(_model, AvailableChannels, _operatingAsCycleMeasure, null, _setBaudRateFunction)
                       {
                           Threshold = {Value = Threshold.Value},
                           Hysteresis = {Value = Hysteresis.Value},
                           ChannelReference = ChannelReference,
                           Invert = Invert
                       };
        }
    }
}
