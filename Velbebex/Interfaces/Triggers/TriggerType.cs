namespace Velbebex.Interfaces.Triggers
{
    /// <summary>
    /// The condition that triggers a capture.
    /// </summary>
    public enum TriggerType
    {
        None,
        Simple,
        Window,
        PulseWidth,
        WindowPulseWidth,
        Interval,
        Dropout,
        Runt,
    }
}
