using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Timebase;
using Velbebex.Interfaces.Timebase;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>
    /// The timebase the engine holds, in the engineering numbers the views show; the timebase's
    /// view models all read and change it here.
    /// </summary>
    public class TimebaseModel
    {
        public TimebaseModel(StandInTimebase engine)
        {
            Engine = engine;
            Choices = engine.TimesPerDivision.Select(Seconds).ToList();
        }

        private bool scopeIsSelected = true;
        private event Action viewChanged;

        public StandInTimebase Engine { get; }

        /// <summary>
        /// Raised after any timebase setting changes, or the selected view does.
        /// </summary>
        public event Action Changed
        {
            add { Engine.Changed += value; viewChanged += value; }
            remove { Engine.Changed -= value; viewChanged -= value; }
        }

        /// <summary>
        /// Whether the selected view is a scope view, not a spectrum view.
        /// </summary>
        public bool ScopeIsSelected
        {
            get => scopeIsSelected;
            set
            {
                if (scopeIsSelected == value)
                    return;
                scopeIsSelected = value;
                viewChanged?.Invoke();
            }
        }

        /// <summary>
        /// The times per division the device offers.
        /// </summary>
        public IList<EngineeringNumber> Choices { get; }

        public EngineeringNumber TimePerDivision
        {
            get => Choices[Engine.TimePerDivisionIndex];
            set
            {
                var index = Choices.IndexOf(value);
                if (index >= 0)
                    Engine.TimePerDivisionIndex = index;
            }
        }

        public SampleMode SampleMode => Engine.IsStreaming ? SampleMode.Streaming : SampleMode.Block;

        public static EngineeringNumber Number(double value)
        {
            return new EngineeringNumber(value, EngineeringUnit.Empty);
        }

        public static EngineeringNumber Seconds(double value)
        {
            return new EngineeringNumber(value, EngineeringUnit.Seconds);
        }
    }
}
