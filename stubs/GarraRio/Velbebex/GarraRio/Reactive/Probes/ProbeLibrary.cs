// Stand-in for the engine's probe library: it holds the probes it is given; the built-in probes
// are those the stand-in engine knows.
using System.Collections.Generic;

namespace Velbebex.GarraRio.Reactive.Probes
{
    public class LibraryProbe
    {
        public LibraryProbe(string name, double scale, bool isCustom)
        {
            Name = name;
            Scale = scale;
            IsCustom = isCustom;
        }

        public string Name { get; set; }

        /// <summary>
        /// The input units one volt at the probe's tip stands for.
        /// </summary>
        public double Scale { get; }

        public bool IsCustom { get; }
    }

    public class ProbeLibrary
    {
        private readonly List<LibraryProbe> probes = new List<LibraryProbe>
        {
            new LibraryProbe("x1", 1, false),
            new LibraryProbe("x10", 10, false),
            new LibraryProbe("x20", 20, false),
        };

        public IReadOnlyList<LibraryProbe> Probes => probes;

        public void Add(LibraryProbe probe) => probes.Add(probe);

        public bool Remove(LibraryProbe probe) => probe.IsCustom && probes.Remove(probe);
    }
}
