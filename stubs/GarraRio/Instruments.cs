// Stand-in for the device's instruments: the stand-in device runs as a scope or a spectrum
// analyser, one at a time, and holds the one chosen.
using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio
{
    public enum Instrument
    {
        Scope,
        Spectrum,
    }

    public class StandInInstruments
    {
        public IReadOnlyList<Instrument> Available { get; } = (Instrument[])Enum.GetValues(typeof(Instrument));

        public Instrument Current { get; set; }
    }
}
