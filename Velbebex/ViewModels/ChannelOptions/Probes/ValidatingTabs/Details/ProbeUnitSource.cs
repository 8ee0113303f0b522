namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details
{
    /// <summary>
    /// What a probe measures, which gives its unit; a custom source takes the unit typed.
    /// </summary>
    public enum ProbeUnitSource
    {
        Volts,
        Amps,
        Pascals,
        Custom,
    }
}
