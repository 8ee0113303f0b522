/*
 * Wraps the engine's named settings as typed properties. Each getter calls Engine.Get with the
 * setting's name and a default, each setter passes the value to Engine.Set, and Changed forwards
 * subscriptions to the engine's own event. On top of the settings it works out which ones apply:
 * IsOn gates the rest, and the Has properties narrow that by type and condition. Setting Type also
 * keeps Direction within the directions the new type offers.
 */
using System;
using System.Collections.Generic;
using Velbebex.GarraRio.Triggers;
using Velbebex.Helpers.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>
    /// The trigger settings the engine holds, typed, and the rules of which settings apply to the
    /// current type. The trigger's view models all read and change the settings here.
    /// </summary>
    public class TriggerModel
    {
        /// <summary>
        /// Each family of types has its own list of directions. The Type setter falls back to
        /// element zero, so the first entry of each list is that family's default.
        /// </summary>
        private static readonly ReactiveTriggerThresholdDirection[] EdgeDirections =
            { ReactiveTriggerThresholdDirection.Rising, ReactiveTriggerThresholdDirection.Falling, ReactiveTriggerThresholdDirection.RisingOrFalling };

        private static readonly ReactiveTriggerThresholdDirection[] WindowDirections =
            { ReactiveTriggerThresholdDirection.Enter, ReactiveTriggerThresholdDirection.Exit, ReactiveTriggerThresholdDirection.EnterOrExit };

        private static readonly ReactiveTriggerThresholdDirection[] PulseDirections =
            { ReactiveTriggerThresholdDirection.Rising, ReactiveTriggerThresholdDirection.Falling };

        public TriggerModel(StandInTrigger engine)
        {
            Engine = engine;
        }

        public StandInTrigger Engine { get; }

        /// <summary>
        /// Raised with the name of each setting that changes.
        /// </summary>
        public event Action<string> Changed
        {
            // Handlers are attached to the engine itself. A subscriber must remove itself through
            // this event, or the engine keeps holding a reference to it.
            add => Engine.Changed += value;
            remove => Engine.Changed -= value;
        }

        public TriggerMode Mode
        {
            get => Engine.Get("Mode", TriggerMode.Auto);
            set => Engine.Set("Mode", value);
        }

        /// <summary>
        /// A new type keeps the direction if the type offers it, or takes the type's first.
        /// </summary>
        public TriggerType Type
        {
            get => Engine.Get("Type", TriggerType.Simple);
            set
            {
                Engine.Set("Type", value);
                // Suppose Direction is Rising. Moving to a two-threshold type gets
                // WindowDirections, where Rising is absent, so Direction becomes Enter. Moving to
                // PulseWidth finds Rising in PulseDirections and keeps it.
                var directions = Directions(value);
                if (Array.IndexOf(directions, Direction) < 0)
                    Direction = directions[0];
            }
        }

        public string Source
        {
            // The default indexes the engine's sources, so Sources needs at least one entry.
            get => Engine.Get("Source", Engine.Sources[0]);
            set => Engine.Set("Source", value);
        }

        public ReactiveTriggerThresholdDirection Direction
        {
            get => Engine.Get("Direction", ReactiveTriggerThresholdDirection.Rising);
            set => Engine.Set("Direction", value);
        }

        public PulseWidthType Condition
        {
            get => Engine.Get("Condition", PulseWidthType.GreaterThan);
            set => Engine.Set("Condition", value);
        }

        public double Threshold1
        {
            get => Engine.Get("Threshold1", 0.0);
            set => Engine.Set("Threshold1", value);
        }

        public double Threshold2
        {
            get => Engine.Get("Threshold2", 1.0);
            set => Engine.Set("Threshold2", value);
        }

        public double Hysteresis
        {
            get => Engine.Get("Hysteresis", 1.5);
            set => Engine.Set("Hysteresis", value);
        }

        public double PreTrigger
        {
            get => Engine.Get("PreTrigger", 50.0);
            set => Engine.Set("PreTrigger", value);
        }

        public bool TimeDelayEnabled
        {
            get => Engine.Get("TimeDelayEnabled", false);
            set => Engine.Set("TimeDelayEnabled", value);
        }

        public double TimeDelay
        {
            get => Engine.Get("TimeDelay", 0.0);
            set => Engine.Set("TimeDelay", value);
        }

        public double PulseTime1
        {
            get => Engine.Get("PulseTime1", 1e-3);
            set => Engine.Set("PulseTime1", value);
        }

        public double PulseTime2
        {
            get => Engine.Get("PulseTime2", 2e-3);
            set => Engine.Set("PulseTime2", value);
        }

        /// <summary>
        /// Mode None or Type None turns the trigger off, and every Has property below is false
        /// while it is off.
        /// </summary>
        public bool IsOn => Mode != TriggerMode.None && Type != TriggerType.None;

        public bool HasThreshold2 => IsOn && (TriggerLocalisations.HasTwoThresholds(Type) || Type == TriggerType.Runt);

        public bool HasPulseTimes => IsOn && IsPulseType(Type);

        /// <summary>
        /// Dropout has pulse times but no condition. Only its first time applies, and HasPulseTime2
        /// stays false for it.
        /// </summary>
        public bool HasCondition => HasPulseTimes && Type != TriggerType.Dropout;

        /// <summary>
        /// Only the two range conditions need a second time. For example, InRange shows both times,
        /// while GreaterThan shows only the first.
        /// </summary>
        public bool HasPulseTime2 => HasCondition && (Condition == PulseWidthType.InRange || Condition == PulseWidthType.OutOfRange);

        /// <summary>
        /// Pulse types take their source from the pulse source picker, the others from the
        /// analog one.
        /// </summary>
        public bool IsPulseSource => IsPulseType(Type);

        public static bool IsPulseType(TriggerType type)
        {
            return type == TriggerType.PulseWidth || type == TriggerType.WindowPulseWidth
                || type == TriggerType.Interval || type == TriggerType.Dropout;
        }

        /// <summary>
        /// The two-threshold check comes first, so a pulse type that also has two thresholds gets
        /// the window directions, not the pulse ones.
        /// </summary>
        public static ReactiveTriggerThresholdDirection[] Directions(TriggerType type)
        {
            if (TriggerLocalisations.HasTwoThresholds(type))
                return WindowDirections;
            return IsPulseType(type) || type == TriggerType.Runt ? PulseDirections : EdgeDirections;
        }

        /// <summary>
        /// Enum.GetNames gives the names ordered by their underlying values.
        /// </summary>
        public static IEnumerable<string> Names<T>() where T : struct, Enum
        {
            return Enum.GetNames(typeof(T));
        }
    }
}
