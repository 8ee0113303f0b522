namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The units values are shown in: the program's default, metric or imperial.
    /// </summary>
    public enum MeasurementSystem
    {
        Default,
        Metric,
        Imperial
    }
}
