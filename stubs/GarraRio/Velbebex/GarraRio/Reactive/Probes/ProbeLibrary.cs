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
        /// The input units one volt at the probe's tip stands for: the gradient of its scaling.
        /// </summary>
        public double Scale { get; set; }

        /// <summary>
        /// What the scaling adds after the gradient.
        /// </summary>
        public double Offset { get; set; }

        /// <summary>
        /// The scaling as pairs of tip voltage and output, in place of the gradient and offset;
        /// null when the probe scales by its equation.
        /// </summary>
        public IReadOnlyList<KeyValuePair<double, double>> ScalingTable { get; set; }

        public string Unit { get; set; } = "V";

        public ProbeSoftwareFilter SoftwareFilter { get; set; }

        /// <summary>
        /// The cut-off of the high-pass software filter.
        /// </summary>
        public double LowCutoff { get; set; } = 1;

        public bool IsCustom { get; }
    }

    public enum ProbeSoftwareFilter
    {
        None,
        HighPass,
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
